/*
 * Centres a row of child rects on this object, spaced offsetX apart, and resizes this rect to fit
 * the row; it re-lays out on enable and whenever a child label reports a resize.
 */
using UnityEngine;

public class Autolayout : MonoBehaviour 
{
	[SerializeField]
	private float offsetX;
	[SerializeField]
	private RectTransform[] children;
	
	private void Start()
	{
		for(int i = 0; i < children.Length; i++)
		{
			LabelController lc = children[i].GetComponent<LabelController>();
			if(lc != null)
				lc.OnResized = UpdateChildren;
		}
		UpdateChildren();
	}
	
	private void OnEnable()
	{
		UpdateChildren();
	}
	
	private void UpdateChildren()
	{
		if(children.Length > 0)
		{

			// Scaled widths count, so children 100, 50 and 100 wide with offsetX 10 give 20 + 250
			// = 270.
			float newWidth = (children.Length - 1) * offsetX;
			
			for(int i = 0; i < children.Length; i++)
				newWidth += children[i].sizeDelta.x * children[i].localScale.x;
			
			GetComponent<RectTransform>().sizeDelta = Vector2.right * newWidth;
			
			// The cursor starts at the left edge, -135 in that example, and each child is centred
			// half its width past it.
			Vector2 childPosition = Vector2.left * newWidth * 0.5f;
			
			for(int i = 0; i < children.Length; i++)
			{
				float childWidth = children[i].sizeDelta.x * children[i].localScale.x;
				children[i].anchoredPosition = childPosition + Vector2.right * childWidth * 0.5f;
				childPosition.x += offsetX + childWidth;
			}
		}
	}
}
