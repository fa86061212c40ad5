/*
 * Builds a view from an object of GetDataType's type, and hides it.
 */
using System;

public interface IViewComposer
{
	Type GetDataType();
	
	void CreateView(object c);
	void Hide();
}
