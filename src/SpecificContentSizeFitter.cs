/*
 * Keeps this object's LayoutElement minHeight equal to the target content's preferred height plus
 * padding.y, recomputed every frame, in edit mode as well.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SpecificContentSizeFitter : MonoBehaviour {
	[SerializeField]
	private LayoutElement layout;
	[SerializeField]
	private GameObject targetContent;

	[SerializeField]
	private Vector2 padding;
	
	private ILayoutElement targetLayout;

	private void Awake() {
		targetLayout = targetContent.GetComponent<ILayoutElement>();
		layout = GetComponent<LayoutElement>();
	}

	private void Update() {
		layout.minHeight = targetLayout.preferredHeight + padding.y;
	}

}
