/*
 * Puts this TextMesh on a sorting layer and order, by default "ui" and 10. Unless check is set, it
 * shows the price of the unit named by its grandparent's first child.
 */
using UnityEngine;

public class TextMeshScript : MonoBehaviour 
{
	public bool check;
	public string SortingLayerName = "ui";
	public int SortingOrder = 10;
	
	void Start()
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.sortingLayerName = SortingLayerName;
		meshRenderer.sortingOrder = SortingOrder;

		TextMesh textMesh = GetComponent<TextMesh>();

		// price 표기해주는 부분
		if (!check)
		{
			// The name is parsed to Enum.Job, and its ordinal indexes units. A name that is not a
			// member makes Enum.Parse throw.
			textMesh.text = UnitController.instance.units[(int) System.Enum.Parse(typeof(Enum.Job), gameObject.transform.parent.parent.GetChild(0).name)].price.ToString(); // 부모.부모.자식.text
        }
	}
}
