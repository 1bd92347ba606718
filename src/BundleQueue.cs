/*
 * Keeps bundle requests as a doubly linked list, where "top" is the last node: re-adding an
 * existing item to the top moves it there, while adding to the bottom leaves an existing item in
 * place. The public Remove, Contains and Get start at the first node and recurse through next
 * links, comparing data with Equals.
 */
using System;
using System.Collections.Generic;

public class BundleQueue<T> : DoubleLinkedList<T>
{

	public BundleQueue() : base()
	{

	}

	/// <summary>
	/// Returns the existing node after moving it to last, or the node created by AddNext for a new
	/// item.
	/// </summary>
	public DoubleLinkedListNode<T> AddOnTop( T dataUnity )
	{
		DoubleLinkedListNode<T> current = Get( dataUnity );
		if( current != null )
		{
			// Existing request
			MoveElementOnTop( current );
			return current;
		}
		else
		{
			//new request
			return AddNext( dataUnity );
		}
	}

	/// <summary>
	/// Returns the existing node unchanged if the item is already queued.
	/// </summary>
	public DoubleLinkedListNode<T> AddOnBottom( T dataUnity )
	{
		if( !this.Contains( dataUnity ) )
		{
			//new request
			return AddPrevious( dataUnity );
		}
		else
		{
			DoubleLinkedListNode<T> current = Get( dataUnity );
			return current;
		}
	}

	/// <summary>
	/// Moves the given element on top.
	/// </summary>
	/// <param name="element">The element.</param>
	public void MoveElementOnTop( DoubleLinkedListNode<T> element )
	{
		if( element == last )
			return;

		// Read before relinking, because the element's next link is overwritten once it becomes
		// last.
		var nextNode = element.next;
		if( element == first )
		{
			// this was the first, move it on the last second
			nextNode.prev = null;
			first = nextNode;
		}
		else
		{
			var prevNode = element.prev;
			this.Link( prevNode, nextNode );
		}

		Link( last, element );
		last = element;
		last.next = null;
	}



	public void Remove( T dataUnity )
	{
		this.Remove( first, dataUnity );
	}

	public bool Contains( T dataUnity )
	{
		return this.Contains( first, dataUnity );
	}

	public DoubleLinkedListNode<T> Get( T dataUnity )
	{
		return this.Get( first, dataUnity );
	}

	public override string ToString()
	{
		return ToString( last );
	}

	/// <summary>
	/// Shows only the given node's data and that of its predecessor, not the whole list.
	/// </summary>
	public string ToString( DoubleLinkedListNode<T> element )
	{
		string _toString = element.data.ToString();
		if( element.prev != null )
			_toString += ", " + element.prev.data;
		return _toString;
	}

	protected void Remove( DoubleLinkedListNode<T> element, T dataUnity )
	{
		// Searching stops at the first node with null data, so items after it are never reached.
		if( element == null || element.data == null )
			return;

		if( element.data.Equals( dataUnity ) )
		{
			// A single-node list is cleared instead of relinked, since first and last are then the
			// same node.
			if( Count == 1 )
			{
				Clear();
				return;
			}

			if( element == last )
				RemoveLast();
			else if( element == first )
				RemoveFirst();
			else
				Link( element.prev, element.next );
			return;
		}

		Remove( element.next, dataUnity );
	}

	protected bool Contains( DoubleLinkedListNode<T> element, T dataUnity )
	{
		if( element == null || element.data == null )
			return false;

		if( element.data.Equals( dataUnity ) )
			return true;

		return Contains( element.next, dataUnity );
	}

	protected DoubleLinkedListNode<T> Get( DoubleLinkedListNode<T> element, T dataUnity )
	{
		if( element == null || element.data == null )
			return null;

		if( element.data.Equals( dataUnity ) )
			return element;

		return Get( element.next, dataUnity );
	}
}
