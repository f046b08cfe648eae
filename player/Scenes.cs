// The scenes the scripts load, laid out as the editor would have them: the objects, names, tags, components and
// inspector fields that the scripts look up. Art is blank: textures and clips carry only their names.
using UnityEngine;

public static class Scenes
{
	/// <summary>
	/// Each name maps to the builder that Engine.LoadScene runs after it has cleared the previous
	/// scene's objects. A name given to Application.LoadLevel must be registered here; otherwise
	/// Engine.LoadLevel logs an error and the current scene stays.
	/// </summary>
	public static void Register( )
	{
		Engine.RegisterScene( "Menu", Menu );
		Engine.RegisterScene( "LevelPackSelection", LevelPackSelection );
		Engine.RegisterScene( "LevelSelection", LevelSelection );
		Engine.RegisterScene( "LevelSelectionGrid", LevelSelectionGrid );
		Engine.RegisterScene( "GamePlay", GamePlay );
	}

	static void Menu( )
	{
		// An orthographic size of 5 makes the 1920-pixel screen height span 10 world units, from y
		// -5 to 5 around the camera.
		MainCamera( 5f );
		// The menu controller and the help screen both get this one clip object.
		AudioClip buttonSound = Clip( "button" );
		GameObject go = Make( "MenuController", null, 0f, 0f, 0f );
		go.tag = "MenuController";
		go.AddComponent<AudioSource>( ).clip = Clip( "menu-music" );
		MenuController menu = go.AddComponent<MenuController>( );
		menu.m_ButtonSound = buttonSound;
		Button( "PlayButton", null, 0f, 1.2f, 2.4f, 1f, "play" );
		Button( "HelpButton", null, 0f, 0f, 2.4f, 1f, "help" );
		// The sound button names both textures, so SetState(2) shows "sound-on" rather than a
		// "-pressed" image. The four small buttons sit 1.2 apart, at x -1.8, -0.6, 0.6 and 1.8.
		menu.m_SoundButton = Button( "SoundButton", null, -1.8f, -1.2f, 1f, 1f, "sound-off", "sound-on" );
		Button( "HighScoreButton", null, -0.6f, -1.2f, 1f, 1f, "high-scores" );
		Button( "PurchasesButton", null, 0.6f, -1.2f, 1f, 1f, "purchases" );
		Button( "ShareButton", null, 1.8f, -1.2f, 1f, 1f, "share" );
		menu.m_HelpPrefab = HelpScreen( buttonSound );
		// Each overlay becomes a prefab as soon as it is built. It leaves the scene list, so it is
		// neither updated nor hit until a script instantiates it.
		menu.m_ratingScreenPrefab = Engine.Prefab( Overlay( "RatingScreen", "Enjoying Candy Cubes? Please rate it." ) );
		menu.m_ratingScreenWithoutAdsPrefab = Engine.Prefab( Overlay( "RatingScreenWithoutAds", "Enjoying Candy Cubes? Please rate it." ) );
		menu.m_storeScreenPrefab = Engine.Prefab( Overlay( "StoreScreen", "Remove the ads" ) );

		// The bar is at y -3.6, so its children's offsets are measured from there.
		GameObject bar = Make( "AdsBar", null, 0f, -3.6f, 0f );
		bar.tag = "TGAdsBar";
		TGAdsBarController ads = bar.AddComponent<TGAdsBarController>( );
		ads.m_buttons = new GameObject[4];
		ads.m_titles = new TextMesh[4];
		for( int i = 0; i < 4; i++ )
		{
			// The app images sit at x -2.1 + 1.4i, which gives -2.1, -0.7, 0.7 and 2.1. At a y
			// offset of 0.3 they end up at world y -3.3 and z -1.
			ads.m_buttons[i] = Button( "AppImage" + ( i + 1 ), bar.transform, -2.1f + 1.4f * i, 0.3f, 1.2f, 1.2f, "app" );
			// Each title starts empty and sits 0.8 below its own image, at world y -4.1.
			ads.m_titles[i] = Text( "Title", ads.m_buttons[i].transform, 0f, -0.8f, "" );
		}
		ads.m_adsBar = bar;
		menu.m_adsBarController = ads;
		menu.m_adsBar = bar;

		// BackWork loads each atlas JSON the first time it is asked for it and caches it by path.
		Make( "BackWork", null, 0f, 0f, 0f ).AddComponent<BackWork>( );
		Material atlas = new Material( "SpriteAtlas" ) { mainTexture = Texture( "SpriteAtlas" ) };
		GameObject title = Make( "Title", null, 0f, 3.4f, 0f );
		// The title renderer gets its own copy of the atlas material, while the candy renderer
		// below shares the atlas object itself.
		title.AddComponent<Renderer>( ).sharedMaterial = new Material( atlas );
		SpriteSheet sheet = title.AddComponent<SpriteSheet>( );
		sheet.material = atlas;
		sheet.atlasFilePath = "SpriteAtlas";
		sheet.imageFileName = new string[] { "title.png" };
		GameObject candy = Make( "Candy", null, 0f, 2.3f, 0f );
		candy.AddComponent<Renderer>( ).sharedMaterial = atlas;
		SpriteSheetAnimation animation = candy.AddComponent<SpriteSheetAnimation>( );
		animation.material = atlas;
		animation.atlasFilePath = "SpriteAtlas";
		animation.imageFileName = new string[] { "candy1.png", "candy2.png", "candy3.png" };
		animation.enableAnimation = true;
		animation.fps = 2;
	}

	static void LevelPackSelection( )
	{
		MainCamera( 5f );
		LevelsPackSelectionController packs = Make( "LevelsPackSelectionController", null, 0f, 0f, 0f ).AddComponent<LevelsPackSelectionController>( );
		packs.m_buttonAudioClip = Clip( "button" );
		// Chained assignment gives all five packs 30 levels.
		packs.m_numberOfLevelsIn5x5 = packs.m_numberOfLevelsIn7x7 = packs.m_numberOfLevelsIn9x9 = 30;
		packs.m_numberOfLevelsIn11x11 = packs.m_numberOfLevelsIn13x13 = 30;
		string[] sizes = { "5x5", "7x7", "9x9", "11x11", "13x13" };
		TextMesh[] labels = new TextMesh[sizes.Length];
		for( int i = 0; i < sizes.Length; i++ )
		{
			// The packs stack downward from y 3 in steps of 1.4: 3, 1.6, 0.2, -1.2 and -2.6. Each
			// pack's textures are "pack5x5" and "pack5x5-pressed", and so on for each size.
			GameObject pack = Button( "LevelsPack" + sizes[i], null, 0f, 3f - 1.4f * i, 4f, 1.1f, "pack" + sizes[i] );
			pack.AddComponent<Animation>( );
			labels[i] = Text( "Status", pack.transform, 0.8f, 0f, "" );
		}
		// Label indices follow the order of the sizes array, so labels[0] belongs to the 5x5 pack.
		packs.m_statusLabelForLevelsIn5x5 = labels[0];
		packs.m_statusLabelForLevelsIn7x7 = labels[1];
		packs.m_statusLabelForLevelsIn9x9 = labels[2];
		packs.m_statusLabelForLevelsIn11x11 = labels[3];
		packs.m_statusLabelForLevelsIn13x13 = labels[4];
		Button( "BackButton", null, -1.9f, -4.3f, 1.4f, 0.8f, "back" );
	}

	static void LevelSelection( )
	{
		MainCamera( 5f );
		GameObject go = Make( "LevelsController", null, 0f, 0f, 0f );
		go.tag = "LevelsController";
		LevelsController levels = go.AddComponent<LevelsController>( );
		levels.m_buttonAudioClip = Clip( "button" );
		// The pages are laid out 6 units apart on x, the same value given to this field. If one
		// changes, the other must change with it.
		levels.m_distanceBetweenLevelScreens = 6f;
		levels.m_completedImage = Texture( "completed" );
		levels.m_incompleteImage = Texture( "incomplete" );
		levels.m_lockedImage = Texture( "locked" );
		// Three pages of ten buttons give thirty buttons in all.
		levels.m_levelImages = new GameObject[3];
		for( int i = 0; i < levels.m_levelImages.Length; i++ )
		{
			// The pages sit at z 1, so buttons at a relative z of -1 land at z 0, in front of
			// their page.
			GameObject page = Visible( "LevelPage" + ( i + 1 ), null, 6f * i, 0.3f, 1f, 5.4f, 7.4f, Texture( "page" ) );
			for( int k = 0; k < 10; k++ )
			{
				// Even k goes to the left column (x -1.3) and odd k to the right (x 1.3). Integer
				// division makes the rows. For example, k=0 and k=1 sit at y 2.8, and k=8 and k=9
				// sit at y 2.8 - 5.6 = -2.8. All of these are relative to the page's y of 0.3.
				GameObject button = Button( "Button" + ( k + 1 ), page.transform, k % 2 == 0 ? -1.3f : 1.3f, 2.8f - 1.4f * ( k / 2 ), 2f, 1.2f, "incomplete" );
				LevelButton label = button.AddComponent<LevelButton>( );
				label.m_label1 = Text( "Label", button.transform, 0f, 0f, "" );
				// The shadow is the same text offset 0.05 right and 0.05 down.
				label.m_label2 = Text( "Shadow", button.transform, 0.05f, -0.05f, "" );
			}
			levels.m_levelImages[i] = page;
		}
		levels.m_loadingScreenPrefab = Engine.Prefab( Overlay( "LoadingScreen", "Loading..." ) );
		GameObject locked = Overlay( "LockedScreen", "Complete the levels before this one to unlock it." );
		// The controller is added before Prefab is called, so every instantiated copy carries it.
		locked.AddComponent<LockedInfoScreenController>( );
		levels.m_lockedScreenPrefab = Engine.Prefab( locked );
		Button( "BackButton", null, -1.9f, -4.4f, 1.4f, 0.8f, "back" );
		Button( "CreateButton", null, 1.9f, -4.4f, 1.4f, 0.8f, "create" );
	}

	static void LevelSelectionGrid( )
	{
		MainCamera( 5f );
		LevelSelectionController grid = Make( "LevelSelectionController", null, 0f, 0f, 0f ).AddComponent<LevelSelectionController>( );
		grid.m_buttonAudioClip = Clip( "button" );
		GameObject button = Button( "LevelButton", null, 0f, 0f, 1.6f, 0.7f, "level" );
		Text( "Text", button.transform, 0f, 0f, "" );
		// Prefab recurses into children, so the "Text" child leaves the scene together with the
		// button.
		grid.m_levelButtonPrefab = Engine.Prefab( button );
	}

	static void GamePlay( )
	{
		// A size of 8.5 makes the view 17 units high, the full height of an Overlay panel.
		MainCamera( 8.5f );
		AudioClip buttonSound = Clip( "button" );
		GameObject go = Make( "GameController", null, 0f, 0f, 0f );
		go.tag = "GameController";
		go.AddComponent<AudioSource>( ).clip = Clip( "game-music" );
		GameController game = go.AddComponent<GameController>( );
		game.m_buttonAudioClip = buttonSound;
		// The label sits at y 7.3, the same row as the pause and replay buttons, just under the
		// top edge at 8.5.
		GameObject label = Make( "LevelLabel", null, 0f, 7.3f, 0f );
		game.m_levelTextMesh = Text( "Text", label.transform, 0f, 0f, "" );
		game.m_levelTextMesh1 = Text( "Shadow", label.transform, 0.05f, -0.05f, "" );
		// The three box prefabs are squares of 1, 0.8 and 0.7 units.
		game.m_boxPrefab9 = BoxPrefab( 1f );
		game.m_boxPrefab11 = BoxPrefab( 0.8f );
		game.m_boxPrefab13 = BoxPrefab( 0.7f );
		game.m_boxContainer = Make( "Boxes", null, 0f, 0f, 0f );
		// There is one material per colour, each named and textured after it. The min and max
		// indices, 0 and 4, span the whole array.
		string[] colours = { "red", "green", "blue", "yellow", "purple" };
		game.m_materials = new Material[colours.Length];
		for( int i = 0; i < colours.Length; i++ )
			game.m_materials[i] = new Material( colours[i] ) { mainTexture = Texture( colours[i] ) };
		game.m_minMaterialIndex = 0;
		game.m_maxMaterialIndex = colours.Length - 1;
		game.m_pauseScreenPrefab = PauseScreen( buttonSound );
		game.m_levelCompletedPrefab = StatusScreen( buttonSound );
		// At z -2 these objects lie in front of the buttons (z -1) and behind the overlays (z -3).
		game.m_ExcellentTextMesh = Make( "Excellent", null, 0f, 0f, -2f );
		game.m_ExcellentTextMesh.AddComponent<Animation>( );
		game.m_NoMoreMovesTextMesh = Make( "NoMoreMoves", null, 0f, 0f, -2f );
		game.m_NoMoreMovesTextMesh.AddComponent<Animation>( );
		game.m_rightMoveAudioClip = Clip( "right-move" );
		game.m_wrongMoveAudioClip = Clip( "wrong-move" );
		game.m_cubesDroppedAudioClip = Clip( "cubes-dropped" );
		game.m_helpScreenPrefab = HelpScreen( buttonSound );
		// Built again here with the same names and text as in Menu.
		game.m_ratingScreenPrefab = Engine.Prefab( Overlay( "RatingScreen", "Enjoying Candy Cubes? Please rate it." ) );
		game.m_ratingScreenWithoutAdsPrefab = Engine.Prefab( Overlay( "RatingScreenWithoutAds", "Enjoying Candy Cubes? Please rate it." ) );
		Button( "PauseButton", null, -3.6f, 7.3f, 1.4f, 1f, "pause" );
		Button( "ReplayButton", null, 3.6f, 7.3f, 1.4f, 1f, "replay" );
	}

	static GameObject BoxPrefab( float size )
	{
		// A null texture leaves the box's material untextured. The box still gets a collider.
		GameObject box = Visible( "Box", null, 0f, 0f, 0f, size, size, null );
		box.tag = "Box";
		return Engine.Prefab( box );
	}

	static GameObject HelpScreen( AudioClip buttonSound )
	{
		// Both Menu and GamePlay use this builder, and each gets its own prefab.
		GameObject go = Overlay( "HelpScreen", "Tap two or more touching cubes of one colour to remove them. Clear the board to complete the level." );
		go.AddComponent<HelpScreenController>( ).m_ButtonSound = buttonSound;
		Button( "OkButton", go.transform, 0f, -2f, 2f, 0.9f, "ok" );
		return Engine.Prefab( go );
	}

	static GameObject PauseScreen( AudioClip buttonSound )
	{
		GameObject go = Overlay( "PauseScreen", "Paused" );
		PauseScreenController pause = go.AddComponent<PauseScreenController>( );
		pause.m_buttonAudioClip = buttonSound;
		// The buttons stack at y 1, -0.4 and -1.8 relative to the panel's centre. The sound button
		// uses the same off/on texture pair as the menu's.
		Button( "ContinueButton", go.transform, 0f, 1f, 3f, 1f, "continue" );
		Button( "MenuButton", go.transform, 0f, -0.4f, 3f, 1f, "menu" );
		pause.m_SoundButton = Button( "SoundButton", go.transform, 0f, -1.8f, 1.2f, 1.2f, "sound-off", "sound-on" );
		return Engine.Prefab( go );
	}

	static GameObject StatusScreen( AudioClip buttonSound )
	{
		// No panel text here, because the controller gets its own status and shadow meshes.
		GameObject go = Overlay( "LevelStatusScreen", null );
		LevelStatusScreenController status = go.AddComponent<LevelStatusScreenController>( );
		status.m_buttonAudioClip = buttonSound;
		status.m_statusTextMesh = Text( "Status", go.transform, 0f, 2.5f, "" );
		status.m_statusTextMesh1 = Text( "Shadow", go.transform, 0.05f, 2.45f, "" );
		// Next and Retry share one position, (0, 0.5).
		status.m_nextButton = Button( "NextButton", go.transform, 0f, 0.5f, 3f, 1f, "next" );
		status.m_retryButton = Button( "RetryButton", go.transform, 0f, 0.5f, 3f, 1f, "retry" );
		Button( "MenuButton", go.transform, -1.6f, -1f, 2.6f, 1f, "menu" );
		Button( "ShareButton", go.transform, 1.6f, -1f, 2.6f, 1f, "share" );
		status.m_levelCompletedAudioClip = Clip( "level-completed" );
		status.m_levelFailedAudioClip = Clip( "level-failed" );
		return Engine.Prefab( go );
	}

	// A screen-wide panel nearer the camera than the scene, to become a prefab
	static GameObject Overlay( string name, string text )
	{
		// At z -3 the panel is nearer the camera than every scene object, and its buttons at a
		// relative z of -1 end up at z -4, nearer still. The panel texture takes the screen's
		// name.
		GameObject go = Visible( name, null, 0f, 0f, -3f, 10f, 17f, Texture( name ) );
		// A null text adds no "Text" child.
		if( text != null )
			Text( "Text", go.transform, 0f, 3f, text );
		return go;
	}

	static void MainCamera( float size )
	{
		// At z -10 the camera is behind everything, which lies between z -4 and 1. Every collider
		// therefore has a positive distance from a ray that starts at the camera's depth.
		GameObject go = Make( "Main Camera", null, 0f, 0f, -10f );
		go.tag = "MainCamera";
		go.AddComponent<Camera>( ).orthographicSize = size;
	}

	// A button: tag "Button", ButtonState, a renderer showing its first texture, a collider; in front of its parent
	static GameObject Button( string name, Transform parent, float x, float y, float width, float height, string texture1, string texture2 = null )
	{
		ButtonState state = Visible( name, parent, x, y, -1f, width, height, Texture( texture1 ) ).AddComponent<ButtonState>( );
		state.tag = "Button";
		// Reading sharedMaterial avoids the per-renderer copy that Renderer.material makes on its
		// first read. It also keeps m_texture1 the same object as the shown texture.
		state.m_texture1 = state.renderer.sharedMaterial.mainTexture;
		// With no second texture, the pressed image is the first name plus "-pressed", so "play"
		// gives "play-pressed".
		state.m_texture2 = Texture( texture2 ?? texture1 + "-pressed" );
		return state.gameObject;
	}

	static GameObject Visible( string name, Transform parent, float x, float y, float z, float width, float height, Texture2D texture )
	{
		GameObject go = Make( name, parent, x, y, z );
		go.transform.localScale = new Vector3( width, height, 1f );
		// Each visible object gets its own material named after the object, so changing one does
		// not change another.
		go.AddComponent<Renderer>( ).sharedMaterial = new Material( name ) { mainTexture = texture };
		// Every visible object gets a collider, so pages, boxes and overlays can also be hit by
		// Physics.Raycast.
		go.AddComponent<Collider>( );
		return go;
	}

	static TextMesh Text( string name, Transform parent, float x, float y, string text )
	{
		// A z offset of -0.1 puts the text just in front of its parent.
		TextMesh mesh = Make( name, parent, x, y, -0.1f ).AddComponent<TextMesh>( );
		mesh.text = text;
		return mesh;
	}

	// x, y, z are the offset from the parent
	static GameObject Make( string name, Transform parent, float x, float y, float z )
	{
		GameObject go = new GameObject( name );
		go.transform.parent = parent;
		// Parent is set first, then the world position is the parent's position plus the offset.
		// For example, an app image under the bar at (0, -3.6, 0) with offset (-2.1, 0.3, -1)
		// lands at (-2.1, -3.3, -1).
		go.transform.position = ( parent ? parent.position : Vector3.zero ) + new Vector3( x, y, z );
		return go;
	}

	static Texture2D Texture( string name )
	{
		// A 1x1 texture that carries only its name.
		return new Texture2D( 1, 1 ) { name = name };
	}

	static AudioClip Clip( string name )
	{
		return new AudioClip { name = name };
	}
}
