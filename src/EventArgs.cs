/*
 * Generic EventArgs carrying one read-only value, or two in the subclass; the implicit conversion
 * lets a plain T be passed where EventArgs<T> is expected.
 */
using System;

using UnityEngine;

public class EventArgs<T> : EventArgs
{

	private T m_value;

	public EventArgs(T value)
	{
		m_value = value;
	}

	public T Value
	{
		get { return m_value; }
	}

	public static implicit operator EventArgs<T>(T value)
	{
		return new EventArgs<T>(value);
	}

}

public class EventArgs<T,U> : EventArgs<T>
{
    private U m_value2;
    
    public EventArgs(T value, U value2) : base(value)
    {
        m_value2 = value2;
    }
    public U Value2
    {
        get { return m_value2; }
    }
}
