/*
 * Implementers expose the UI Image that shows an energy label.
 */
using UnityEngine.UI;

public interface IEnergyViewer
{
	Image GetEnergyLabel();
}
