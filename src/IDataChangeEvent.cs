/*
 * Implementers raise OnDataChanged, with no arguments, when their data changes.
 */
using System;

public interface IDataChangeEvent
{
    event Action OnDataChanged;
}
