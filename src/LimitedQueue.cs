/*
 * Queue that dequeues its oldest items whenever Count passes Limit, on Enqueue or when Limit is
 * lowered; with limit 3, a fourth Enqueue drops the first.
 */
using System.Collections;
using System.Collections.Generic;

public class LimitedQueue<T> : Queue<T>
{

	private int _limit = -1;

	public LimitedQueue(int limit) : base(limit)
	{
		Limit = limit;
	}

	public int Limit
	{
		get { return _limit; }
		set
		{
			_limit = value;
			while (Count > _limit) Dequeue();
			TrimExcess();
		}
	}

	public new void Enqueue(T item)
	{
		base.Enqueue(item);
		while (Count > Limit) Dequeue();
	}

}
