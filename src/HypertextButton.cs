/*
 * Button that acts like a hyperlink. On hover its line image takes the highlighted colour and the
 * cursor becomes the custom texture. On exit the line gets a Color with all components zero, so it
 * becomes transparent, and the default cursor returns.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HypertextButton : Button
{
	[SerializeField] private Image _hyperLine;
	[SerializeField] private Texture2D _mouseCursor;

	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter(eventData);
		
		if (_hyperLine != null)
			_hyperLine.color = colors.highlightedColor;
		
		Cursor.SetCursor(_mouseCursor, Vector2.zero, CursorMode.Auto);
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit(eventData);
		
		if(_hyperLine != null)
			_hyperLine.color = new Color();
		
		Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
	}
}
