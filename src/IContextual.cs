/*
 * Implementers report a Type associated with themselves through GetAssociatedType.
 */
using System;

public interface IContextual
{
    Type GetAssociatedType();
}
