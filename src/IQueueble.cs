/// <summary>
/// Told its new position as the queue shifts, and when dequeued.
/// </summary>
public interface IQueueble
{
	void QueuePosChanged(int pos);

	void OnDequeue();
}
