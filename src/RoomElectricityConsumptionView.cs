/*
 * UI badge that shows a room's electricity figure. Its production and consumption colours are
 * loaded from the database in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomElectricityConsumptionView : MonoBehaviour
{
	[SerializeField] private GameObject view;

	[SerializeField] private Text electricityLabel;
	[SerializeField] private RectTransform backgroundImage;

	private Color32 productionColor;
	private Color32 consumptionColor;

	private void Awake()
	{

		productionColor = Database<KeyColorPair>.GetInstance().GetItem ("electricityProduction").color;
		consumptionColor = Database<KeyColorPair>.GetInstance().GetItem ("electricityConsumption").color;
	}

	public void Toggle( bool state )
	{
		view.SetActive( state );
	}

	public void SetConsumption( int i )
	{
		// Positive values get a plus sign and the production colour. Zero and negatives use the
		// consumption colour, so -3 shows as "-3".
		electricityLabel.text = ( i > 0 ? "+" : string.Empty ) + i;
		electricityLabel.color = i > 0 ? productionColor : consumptionColor;
	}

	public void ScaleBackground( int cellsCount )
	{
		// The width is cellsCount * 40 - 4, so 3 cells give 116.
		backgroundImage.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, cellsCount * 0.4f * 100f - 4f );
	}
}
