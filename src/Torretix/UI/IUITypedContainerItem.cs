/*
 * A container item that also reports the data Type it shows.
 */
using System;

namespace Torretix.UI
{
	public interface IUITypedContainerItem : IUIContainerItem
	{
		Type GetDataType();
	}
}
