/*
 * Crops the renderer's main texture to one named image inside a texture atlas and resizes the
 * object to match. The scene's BackWork object supplies the atlas pixel size and the pixel rect of
 * the first name in imageFileName. Pixel values are then converted into a 0–1 UV scale and offset.
 */
using UnityEngine;

public class SpriteSheet : MonoBehaviour {
	
	public Material material;


	//-------------------
	// Load 1 Image 
	//-------------------
	
	public string atlasFilePath;
	public string[] imageFileName;
	public bool enableAnimation;
	public int fps;
	public float scaleDownFactor = 1f;
	private Vector2 offset;
	private Vector2 size;
	private Vector2 textureAtlasSize;
	private Vector2 convertedSize;
	private Vector2 convertedOffset;
	
	void Start () {
		if ( imageFileName.Length>0 ) {
			doWork();
		}
	}

	public void doWork() {
		createOffsetsAndSizes();
		
		// This edits the shared material, so every renderer that uses it shows the same crop.
		renderer.sharedMaterial.SetTextureOffset("_MainTex", convertedOffset);
		renderer.sharedMaterial.SetTextureScale("_MainTex", convertedSize);
	}
	
	
	
	void createOffsetsAndSizes() {
		BackWork backWork = GameObject.Find("BackWork").GetComponent<BackWork>();
		textureAtlasSize = backWork.GetMetaDataFor(atlasFilePath);
		
		Rect imageRect = backWork.GetRectFor(imageFileName[0], atlasFilePath);
		
		offset = new Vector2(imageRect.x, imageRect.y);
		size = new Vector2(imageRect.width, imageRect.height);
		
		// Also we need to scale the object size according to the sprite sheet size
		float factor =  100f;
		// X and Z take the pixel size divided by 100*scaleDownFactor, so 128 px at factor 1 gives
		// 1.28. Y is kept.
		transform.localScale = new Vector3(size.x/(scaleDownFactor*factor), transform.localScale.y, size.y/(scaleDownFactor*factor));
		
		convertedSize = new Vector2(size.x/textureAtlasSize.x, size.y/textureAtlasSize.y);
		// Rect y counts from the atlas top, while UV y counts from the bottom. Example: a 1024
		// atlas with a 128 px rect at (256, 0) gives scale 0.125 and offset (0.25, 1 - 0 - 0.125 =
		// 0.875).
		convertedOffset = new Vector2(offset.x/textureAtlasSize.x, 1-offset.y/textureAtlasSize.y - convertedSize.y);
	}
}
