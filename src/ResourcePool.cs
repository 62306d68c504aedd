using System.Collections.Generic;

/// <summary>
/// Pool of plain objects; Get makes a new one when the pool is empty.
/// </summary>
public class ResourcePool<T> where T : new()
{
	Stack<T> pool;
	EventDelegate returnAction;

	public ResourcePool() : this(0) { }

	public ResourcePool(int size)
	{
		pool = new Stack<T>(size);
		for (int i = 0; i < size; ++i)
			pool.Push(new T());
	}

	public void SetReturnAction(EventDelegate action)
	{
		returnAction = action;
	}

	public T Get()
	{
		return pool.Count > 0 ? pool.Pop() : new T();
	}

	/// <summary>
	/// Runs the return action with the item, then keeps the item for the next Get.
	/// </summary>
	public void ReturnItem(T item)
	{
		if (returnAction != null)
		{
			returnAction.parameters[0].value = item;
			returnAction.Execute();
		}
		pool.Push(item);
	}
}
