/*
 * Keeps a static list of character movement transactions that are in progress, which callers
 * register and remove. Constructing an instance replaces the list, so a manager must be built
 * before any static call; before that, the list is null. Queries report whether any transaction
 * exists at all or whether any targets a given building.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementTransactionManager
{
    public static List<CharacterMovementTransaction> movementTransactions;

    public MovementTransactionManager()
    {
        movementTransactions = new List<CharacterMovementTransaction>();
    }

    public static bool HasAnyActiveMovementTransaction()
    {
        return movementTransactions.Count > 0;
    }

    public static bool HasAnyActiveMovementTransaction(Building building)
    {
        foreach (var t in movementTransactions)
        {
            if (t.targetBuilding == building)
            {
                return true;
            }
        }

        return false;
    }


    public static void RegisterMovementTransaction(CharacterMovementTransaction t)
    {
        movementTransactions.Add(t);
    }

    public static void RemoveMovementTransaction(CharacterMovementTransaction t)
    {
        // List.Remove drops the first matching entry and does nothing if the entry is absent.
        movementTransactions.Remove(t);
    }

    public static void PrintMovementTransactions()
    {
        Debug.Log("Has active movement transactions:");
        foreach (var t in movementTransactions)
        {
            Debug.Log(t.ToString());
        }
        Debug.Log("_END_");
    }
}
