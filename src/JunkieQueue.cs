/*
 * Orders queueable objects and tells each one its index whenever that index may have changed.
 * Enqueue appends an item once, EnqueueFront moves an item to index 0 and renumbers everyone, and
 * Dequeue removes an item, notifies it and renumbers the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class JunkieQueue {
	private List<IQueueble> queue;
	public JunkieQueue() {
		queue = new List<IQueueble>();	
	}

	public void DispQueue() {
		Debug.Log("Queue length is :" + queue.Count);
	}

	public void EnqueueFront(IQueueble o) {
		if (queue.Contains(o)) {
			Dequeue(o);
		}
		queue.Insert(0, o);
		MoveInQueue(o);
		UpdateQueueblePositions();
	}

	public void Enqueue(IQueueble o) {
		if (!queue.Contains(o)) {
			queue.Add(o);
			// Only the new item is told its index; existing items keep theirs because appending
			// does not shift them.
			MoveInQueue(o);
		}
	}

	public void OnQueueActionDone(IQueueble o) {
		Dequeue(o);
	}

	void MoveInQueue(IQueueble o) {
		int pos = queue.IndexOf(o);
		o.QueuePosChanged(pos);
	}

	public void Dequeue(IQueueble o) {
		if (queue.Contains(o)) {
			queue.Remove(o);			
		}
		// OnDequeue runs even when the item was not in the queue.
		o.OnDequeue();
		UpdateQueueblePositions();
	}

	void UpdateQueueblePositions() {
		foreach (IQueueble o in queue) {
			MoveInQueue(o);
		}
	}

	public void Clear() {
		// Always takes index 0 because each Dequeue shrinks the list.
		while(queue.Count > 0) {
			Dequeue(queue[0]);
		}
	}

	public void Print() {
		Debug.Log("Queue Count" + queue.Count);
		for (int i = 0; i < queue.Count; ++i) {
			JunkieData junkieData = (queue[i] as Junkie).GetJunkieData();
			Debug.Log(i + ":?" + (queue[i] == null) + " : " + junkieData.characterSkin + " " + junkieData.Name, queue[i] as Junkie);
		}
	}
}
