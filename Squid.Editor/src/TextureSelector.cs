/*
 * Lets the user pick a texture and a pixel rectangle within it for a Style. The edits are written
 * into the style on every GUI pass, so OK only closes the window, while Cancel restores values
 * captured when the window first drew. Style must be assigned before the first OnGUI, because
 * Initialize reads it there. The three Draw methods share open layout groups: the settings column
 * opens a horizontal group, the texture area opens a vertical group and a scroll view, and the
 * button area closes them all, so they must run in that order.
 */
using System;
using System.Linq;
using UnityEngine;
using Squid;
using UnityEditor;

public class TextureSelector : EditorWindow
{
    public Style Style;
	private Texture2D Texture;
	private string TextureName;
	private Texture2D TempTexture;
	private Texture2D Background;
	private UVCoords Coords;
	private int X1 = 0;
    private int Y1 = 0;
	private int X2 = 512;
	private int Y2 = 512;
    private float U1 = 0f;
    private float V1 = 0f;
    private float U2 = 1f;
    private float V2 = 1f;
    private bool Initialized = false;
	private GUIStyle ScrollStyle;
	private GUIStyle BoxStyle;
	private float zoom = 1.0f;
	private bool UseAlpha = true;
	private bool DragU1, DragU2, DragV1, DragV2, DragTexture;
	private Vector2 ScrollPosition = Vector2.zero;
	private Color BackgroundColor;
	
	private void Initialize()
	{
        // Mouse-move events are requested so that the drag reset in DrawTextureArea sees the
        // button-less moves that end a drag.
        this.title = "Edit Texture Parameters";
        this.minSize = new Vector2(725.0f, 590.0f);
		this.wantsMouseMove = true;
		BackgroundColor = new Color(0.25f, 0.25f, 0.25f, 1.0f);
		Background = new Texture2D(1, 1, TextureFormat.ARGB32, false);
		Background.filterMode = FilterMode.Point;
		Background.wrapMode = TextureWrapMode.Repeat;
		Background.SetPixel(0, 0, BackgroundColor);
		Background.Apply();
		ScrollStyle = new GUIStyle(GUI.skin.box);
		ScrollStyle.margin = new RectOffset(0, 5, 0, 0);
		ScrollStyle.padding = new RectOffset(0, 0, 0, 0);
		BoxStyle = new GUIStyle();
		BoxStyle.margin = new RectOffset(0, 0, 0, 0);
		BoxStyle.padding = new RectOffset(0, 0, 0, 0);
		BoxStyle.normal.background = Background;
        // The style's texture name and UVs are captured here, before any edit touches them.
        Coords = Style.TextureUV;
        TextureName = Style.Texture;
		TempTexture = Texture = (GuiHost.Renderer as UnityRenderer).FindTexture(Style.Texture);
		if ( TempTexture != null)
		{
			// The small 1/width term lifts a product that lands just under a whole pixel before
			// truncation. For example, with U1 0.25 and width 256, the sum is 64.0039, which
			// truncates to 64.
			X1 = (int)(Style.TextureUV.U1 * TempTexture.width + (1.0f / TempTexture.width));
			X2 = (int)(Style.TextureUV.U2 * TempTexture.width + (1.0f / TempTexture.width));
			Y1 = (int)(Style.TextureUV.V1 * TempTexture.height + (1.0f / TempTexture.height));
			Y2 = (int)(Style.TextureUV.V2 * TempTexture.height + (1.0f / TempTexture.height));
		}
		Initialized = true;
	}
	
	void OnGUI()
	{
		if ( !Initialized )
		{
			Initialize();	
		}
		DrawSettingsArea();	
		DrawTextureArea();
		DrawButtonArea();
	}
	
	private void DrawSettingsArea()
	{
		EditorGUILayout.BeginHorizontal();
		EditorGUILayout.BeginVertical(GUILayout.Width(185));
        // The object field can swap TempTexture for another asset. That change is picked up below,
        // in the same pass.
        TempTexture = EditorGUILayout.ObjectField(TempTexture, typeof(Texture2D), false, GUILayout.Height(185), GUILayout.Width(185)) as Texture2D;
        EditorGUILayout.Separator();
		EditorGUILayout.BeginHorizontal();
		EditorGUILayout.LabelField("Use Alpha", GUILayout.Width(65));	
		UseAlpha = EditorGUILayout.Toggle(UseAlpha);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.BeginHorizontal();
		EditorGUILayout.LabelField("Background Color", GUILayout.Width(131));	
		BackgroundColor = EditorGUILayout.ColorField(BackgroundColor);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.Separator();
		EditorGUILayout.BeginHorizontal();
		EditorGUILayout.LabelField("Zoom", GUILayout.Width(65));	
		zoom = EditorGUILayout.Slider(zoom, 1.0f, 10.0f);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.Separator();
		EditorGUILayout.Separator();
		EditorGUILayout.Separator();
		EditorGUILayout.PrefixLabel("Start X");
		EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       px", GUILayout.Width(65));
        // When a texture is set, the UV fields are recomputed from the pixel fields further down,
        // so the pixel values are the ones that reach the style.
        X1 = EditorGUILayout.IntField(X1);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       uv", GUILayout.Width(65));
		U1 = EditorGUILayout.FloatField(U1);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.Separator();
        EditorGUILayout.PrefixLabel("End X");
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       px", GUILayout.Width(65));
        X2 = EditorGUILayout.IntField(X2);
        EditorGUILayout.EndHorizontal();
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       uv", GUILayout.Width(65));
        U2 = EditorGUILayout.FloatField(U2);
        EditorGUILayout.EndHorizontal();
        EditorGUILayout.Separator();
        EditorGUILayout.Separator();
        EditorGUILayout.Separator();
		EditorGUILayout.PrefixLabel("Start Y");
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       px", GUILayout.Width(65));
        Y1 = EditorGUILayout.IntField(Y1);
        EditorGUILayout.EndHorizontal();
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       uv", GUILayout.Width(65));
        V1 = EditorGUILayout.FloatField(V1);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.Separator();
        EditorGUILayout.PrefixLabel("End Y");
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       px", GUILayout.Width(65));
        Y2 = EditorGUILayout.IntField(Y2);
        EditorGUILayout.EndHorizontal();
        EditorGUILayout.BeginHorizontal();
        EditorGUILayout.LabelField("       uv", GUILayout.Width(65));
        V2 = EditorGUILayout.FloatField(V2);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.EndVertical();
        if (TempTexture != null)
        {
            // The path handling runs only when the picked texture differs from the one the style's
            // current name resolves to.
            if (TempTexture != (GuiHost.Renderer as UnityRenderer).FindTexture(Style.Texture))
            {
                // A texture picked here is stored by its Resources-relative name, as TypeWrapper
                // stores it: "Assets/UI/Resources/Skins/btn.png" becomes "Skins/btn". One outside
                // any Resources folder cannot be loaded by name: the pick is dropped, and the field
                // shows the style's texture again on the next pass.
                string texturePath = System.IO.Path.ChangeExtension(AssetDatabase.GetAssetPath(TempTexture), null);
                int resourceIndex = texturePath.IndexOf("Resources");
                if (resourceIndex < 0)
                {
                    TempTexture = (GuiHost.Renderer as UnityRenderer).FindTexture(Style.Texture);
                    // Returning here skips the clamping and the UV write for this pass. The
                    // horizontal group opened above is still open and is closed later by
                    // DrawButtonArea.
                    return;
                }
                Style.Texture = texturePath.Substring(resourceIndex).Replace("Resources/", "");
            }
            // Pixel bounds are clamped to 0 through the texture size, which also catches values
            // dragged past the edge on the previous pass.
            X1 = Mathf.Clamp(X1, 0, TempTexture.width);
            X2 = Mathf.Clamp(X2, 0, TempTexture.width);
            Y1 = Mathf.Clamp(Y1, 0, TempTexture.height);
            Y2 = Mathf.Clamp(Y2, 0, TempTexture.height);
            // Each UV is its pixel value divided by the size. For example, X1 64 on a 256-wide
            // texture gives U1 0.25.
            var scale = new Vector2(1.0f / TempTexture.width, 1.0f / TempTexture.height);
            U1 = X1 * scale.x;
            U2 = X2 * scale.x;
            V1 = Y1 * scale.y;
            V2 = Y2 * scale.y;
            Style.TextureUV = new UVCoords
            {
                U1 = U1,
                U2 = U2,
                V1 = V1,
                V2 = V2
            };
        }
	}
	
	private void DrawTextureArea()
	{
		EditorGUILayout.BeginVertical (GUILayout.ExpandWidth (true), GUILayout.ExpandHeight (true));
		// This vertical group and scroll view are closed in DrawButtonArea, including when the
		// method returns early below without a texture.
		ScrollPosition = GUILayout.BeginScrollView (ScrollPosition, false, false, GUI.skin.horizontalScrollbar, GUI.skin.verticalScrollbar, ScrollStyle);
		if ( TempTexture == null)
		{
			return;
		}
		// The background pixel is rewritten every pass so that changes in the color field show at
		// once.
		Background.SetPixel(0, 0, BackgroundColor);
		Background.Apply();
		GUILayout.Box("", BoxStyle, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
		Rect textureRect = new Rect();
		textureRect.x = 0;
		textureRect.y = 0;			
		// The texture is drawn at its pixel size times the zoom, from the scroll view's origin.
		textureRect.width =  TempTexture.width * zoom;
		textureRect.height =  TempTexture.height * zoom;						
		GUI.DrawTexture (textureRect, TempTexture, ScaleMode.StretchToFill, UseAlpha, 1.0f);
					
		Rect vLine = new Rect();
		vLine.x = X1 * zoom;
		vLine.y = 0;
		vLine.width = 1;
		// The guide lines reach at least the window's size, so they stay visible past a small
		// texture.
		vLine.height = Mathf.Max(position.height, TempTexture.height * zoom);
		
		Rect hLine = new Rect();
		hLine.x = 0;
		hLine.y = Y1 * zoom;
        hLine.width = Mathf.Max(position.width, TempTexture.width * zoom);
		hLine.height = 1;

        Rect vLine2 = new Rect(vLine);
        vLine2.x = X2 * zoom;

        Rect hLine2 = new Rect(hLine);
        hLine2.y = Y2 * zoom;

        // The four 2-pixel strips built next form the frame around the selection, between the
        // start and end lines.
        Rect vLine3 = new Rect();
        vLine3.x = vLine.x - 1;
        vLine3.y = hLine.y;
        vLine3.width = 2;
        vLine3.height = hLine2.y - hLine.y;

        Rect vLine4 = new Rect(vLine3);
        vLine4.x = vLine2.x;
        
        Rect hLine3 = new Rect();
        hLine3.x = vLine.x;
        hLine3.y = hLine.y - 1;
        hLine3.width = vLine2.x - vLine.x;
        hLine3.height = 2;

        Rect hLine4 = new Rect(hLine3);
        hLine4.y = hLine2.y;

        // The grab zones are 8 pixels wide and centered on each guide line, which makes a 1-pixel
        // line easy to hit.
        Rect hLeftGrab = new Rect(vLine);
        hLeftGrab.x -= 4;
        hLeftGrab.width = 8;

        Rect hRightGrab = new Rect(vLine2);
        hRightGrab.x -= 4;
        hRightGrab.width = 8;

        Rect vTopGrab = new Rect(hLine);
        vTopGrab.y -= 4;
        vTopGrab.height = 8;

        Rect vBottomGrab = new Rect(hLine2);
        vBottomGrab.y -= 4;
        vBottomGrab.height = 8;

        EditorGUIUtility.AddCursorRect(hLeftGrab, MouseCursor.ResizeHorizontal);
        EditorGUIUtility.AddCursorRect(hRightGrab, MouseCursor.ResizeHorizontal);
        EditorGUIUtility.AddCursorRect(vTopGrab, MouseCursor.ResizeVertical);
        EditorGUIUtility.AddCursorRect(vBottomGrab, MouseCursor.ResizeVertical);
		
		// A released button or a plain mouse move ends every drag.
		if ( Event.current.type == EventType.MouseUp || Event.current.type == EventType.MouseMove )
		{
			DragTexture = DragU1 = DragU2 = DragV1 = DragV2 = false;
		}
		
		// This is sampled before the MouseDown test, so a drag begun on this event triggers
		// repaints only from the next event.
		var dragInProgress = DragTexture | DragU1 | DragU2 | DragV1 | DragV2;
		if ( !dragInProgress )
		{
            // Several flags can be set by one press, for instance on an edge that lies over the
            // texture. The else-if chain below then gives priority to end X, then end Y, start Y,
            // start X, and panning last.
            DragTexture = textureRect.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown;
            DragU1 = hLeftGrab.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown;
            DragU2 = hRightGrab.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown;
            DragV1 = vTopGrab.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown;
            DragV2 = vBottomGrab.Contains(Event.current.mousePosition) && Event.current.type == EventType.MouseDown;
		}		
		
        // Inside the scroll view the mouse position is in the texture area's own coordinates, as
        // the grab zones are, so dividing by the zoom gives texture pixels.
        var mousePos = Event.current.mousePosition / zoom;

		if (DragU2)
		{
            // Each dragged edge is held on its own side of the opposite edge, so the rectangle
            // never inverts while dragging.
            X2 = Mathf.Max((int)mousePos.x, X1);
        }
        else if (DragV2)
        {
            Y2 = Mathf.Max((int)mousePos.y, Y1);
		}
        else if (DragV1)
        {
            Y1 = Mathf.Min((int)mousePos.y, Y2);
		}
        else if (DragU1)
        {
            X1 = Mathf.Min((int)mousePos.x, X2);
		}
		else if (DragTexture)
		{
			// Panning moves the view against the mouse at half its speed.
			ScrollPosition -= Event.current.delta * 0.5f;
		}
		
		// This also covers values typed into the pixel fields, which no drag limits.
		if ( X2 < X1 )
		{
			X2 = X1;
		}
		if ( Y2 < Y1 )
		{
			Y2 = Y1;
		}
		
		// End lines are drawn red, start lines green, and the frame orange. The tint is reset to
		// white so later controls are not colored.
		GUI.color = Color.red * 0.75f;
		GUI.DrawTexture(vLine2, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.DrawTexture(hLine2, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.color = Color.green * 0.75f;
		GUI.DrawTexture(vLine, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.DrawTexture(hLine, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.color = new Color(1.0f, 0.5f, 0.0f, 1.0f);
		GUI.DrawTexture(vLine3, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.DrawTexture(vLine4, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.DrawTexture(hLine3, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.DrawTexture(hLine4, EditorGUIUtility.whiteTexture, ScaleMode.StretchToFill, false, 1.0f);
		GUI.color = Color.white;
		
		if (dragInProgress)
		{
			Repaint();
		}
	}
	
	private void DrawButtonArea()
	{
		// Closes the scroll view and vertical group from DrawTextureArea, then the horizontal
		// group from DrawSettingsArea.
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.BeginVertical(GUILayout.Height(25.0f));
		EditorGUILayout.BeginHorizontal();
		EditorGUILayout.Space();
		if (GUILayout.Button("OK", GUILayout.Width(100)))
		{
			// OK only closes, because the style already holds the edited values.
			Close();
		}
		if (GUILayout.Button("Cancel", GUILayout.Width(100)))
		{
			// The style was edited in place, so Cancel writes back the snapshot of its texture
			// name and UVs.
			Style.Texture = TextureName;
			Style.TextureUV = Coords;
			Close();			
		}
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.EndVertical();
	}
	
	/// <summary>
	/// Frees the background texture that Initialize made for this window.
	/// </summary>
	void OnDestroy()
	{
		if (Background != null)
		{
			DestroyImmediate(Background);
		}
	}

	void OnInspectorUpdate()
	{
		// Repainting on the editor's periodic update keeps the view current between input events.
		Repaint();
	}
}
