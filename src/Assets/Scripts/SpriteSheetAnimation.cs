/*
 * Plays a frame animation from images packed in one texture atlas. On start it gives this renderer
 * its own copy of the assigned material. It then precomputes a UV scale and offset for each image
 * name through BackWork and shows the first one. Update picks frames from elapsed time when
 * animation is enabled, and ChangeToImageIndex selects a frame directly. Both paths return early
 * when the frame has not changed.
 */
using UnityEngine;
using System.Collections;

public class SpriteSheetAnimation : MonoBehaviour {
	
	public Material material;

	public string atlasFilePath;
	public string[] imageFileName;
	public bool enableAnimation;
	public int fps;
	public float scaleDownFactor = 1f;
	private Vector2 offset;
	private Vector2 size;
	private Vector2 textureAtlasSize;
	private ArrayList convertedSizes = new ArrayList();
	private ArrayList convertedOffsets = new ArrayList();
	
	void Start () {
		if ( imageFileName.Length>0 ) {
			// With its own material copy, later sharedMaterial edits on this renderer leave other
			// objects that use the inspector material unchanged.
			Material newMat = new Material(material);
			
			gameObject.renderer.material = newMat;
			
			doWork();
		}
	}
	
	void Update() {
		if ( enableAnimation ) {
			changeToNextImage();
		}
	}

	public void doWork() {
		createOffsetsAndSizes();
		
		renderer.sharedMaterial.SetTextureOffset("_MainTex", (Vector2)convertedOffsets[0]);
		renderer.sharedMaterial.SetTextureScale("_MainTex", (Vector2)convertedSizes[0]);
	}
	
	
	
	void createOffsetsAndSizes() {
		int i;
		
		BackWork backWork = GameObject.Find("BackWork").GetComponent<BackWork>();
		textureAtlasSize = backWork.GetMetaDataFor(atlasFilePath);
		
		
		// The lists are filled in imageFileName order, so a list index is the same as a frame
		// index.
		for ( i=0; i<imageFileName.Length; ++i ) {
			Rect imageRect = backWork.GetRectFor(imageFileName[i], atlasFilePath);
			
			offset = new Vector2(imageRect.x, imageRect.y);
			size = new Vector2(imageRect.width, imageRect.height);
			
			// Also we need to scale the object size according to the sprite sheet size
			float factor =  (scaleDownFactor*100f);
			// This runs once per image, so the last image's size decides the final scale.
			transform.localScale = new Vector3(size.x/factor, transform.localScale.y, size.y/factor);
			
			Vector2 convertedSize = new Vector2(size.x/textureAtlasSize.x, size.y/textureAtlasSize.y);
			Vector2 convertedOffset = new Vector2(offset.x/textureAtlasSize.x, 1-offset.y/textureAtlasSize.y - convertedSize.y);
	
			convertedSizes.Add(convertedSize);
			convertedOffsets.Add(convertedOffset);
		}
	}
	
	private int lastFrameIndex = -1;
	
	void changeToNextImage() {
		// Example: with fps 10, three images and a time of 2.35 s, the raw index is 23, and 23 % 3
		// = 2.
		int index = (int)(Time.time * fps);
		
		index = index % imageFileName.Length;		// ie index = index%imageFileName.length
		
		if ( lastFrameIndex == index ) {
			return;
		}
		
		lastFrameIndex = index;
		renderer.sharedMaterial.SetTextureOffset("_MainTex", (Vector2)convertedOffsets[index]);
		renderer.sharedMaterial.SetTextureScale("_MainTex", (Vector2)convertedSizes[index]);
	}
	
	/// <summary>
	/// index must lie in 0..imageFileName.Length-1, or the ArrayList cast access throws.
	/// </summary>
	public void ChangeToImageIndex(int index)
	{
		if ( lastFrameIndex == index ) {
			return;
		}
		
		lastFrameIndex = index;
		renderer.sharedMaterial.SetTextureOffset("_MainTex", (Vector2)convertedOffsets[index]);
		renderer.sharedMaterial.SetTextureScale("_MainTex", (Vector2)convertedSizes[index]);
	}
}
