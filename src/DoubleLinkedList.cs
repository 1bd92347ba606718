using System.Linq;
using UnityEngine;

/// <summary>
/// Estructura de agrupacion de elementos doblemente enlazados
/// </summary>
public class DoubleLinkedList<T> {
	/// <summary>
	/// The first.
	/// </summary>
	public DoubleLinkedListNode<T> first;
	/// <summary>
	/// The last.
	/// </summary>
	public DoubleLinkedListNode<T> last;

	/// <summary>
	/// Number of linked nodes; kept in step by every add and remove, and reset to 1 or 0 rather
	/// than recounted.
	/// </summary>
	protected int nodeCount = 0;

    public int Count { get { return nodeCount; } }

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleLinkedList{T}"/> class.
    /// </summary>
    public DoubleLinkedList() {
    }
    /// <summary>
	/// Initializes a new instance of the <see cref="DoubleLinkedList{T}"/> class.
	/// </summary>
	/// <param name="firstElement">First element.</param>
	public DoubleLinkedList(DoubleLinkedListNode<T> firstElement) {
		// The given node becomes both first and last; any links it already carries are left as
		// they are.
		AddFirstElement(firstElement);
	}
	/// <summary>
	/// Initializes a new instance of the <see cref="DoubleLinkedList{T}"/> class.
	/// </summary>
	/// <param name="dataUnity">Data unity.</param>
	public DoubleLinkedList(T dataUnity) {
		AddFirstElement(new DoubleLinkedListNode<T>(dataUnity));
	}

	/// <summary>
	/// Adds the next.
	/// </summary>
	/// <param name="newNode">New node.</param>
	public void AddNext(DoubleLinkedListNode<T> newNode) {
		if (first == null) {
			AddFirstElement(newNode);
		} else {
			// Appends after the current last node; the new node's own next link is not cleared, so
			// it should be a fresh node.
			Link(last, newNode);
			last = newNode;
			nodeCount++;
		}
	}
	/// <summary>
	/// Adds the next.
	/// </summary>
	/// <returns>The next.</returns>
	/// <param name="dataUnity">Data unity.</param>
	public DoubleLinkedListNode<T> AddNext(T dataUnity) {
		var newnode = new DoubleLinkedListNode<T>(dataUnity);
		AddNext(newnode);
		return newnode;
	}

	/// <summary>
	/// Prepend the specified newNode.
	/// </summary>
	/// <param name="newNode">New node.</param>
	public void AddPrevious(DoubleLinkedListNode<T> newNode) {
		if (first == null) {
			AddFirstElement(newNode);
		} else {
			// Prepends before the current first node; the new node's prev link is left untouched.
			Link(newNode, first);
			first = newNode;
			nodeCount++;
		}
	}
	/// <summary>
	/// Prepend the specified dataUnity.
	/// </summary>
	/// <param name="dataUnity">Data unity.</param>
	public DoubleLinkedListNode<T> AddPrevious(T dataUnity) {
		var newnode = new DoubleLinkedListNode<T>(dataUnity);
		AddPrevious(newnode);
		return newnode;
	}

	/// <summary>
	/// Relaciona los elementos de la lista
	/// </summary>
	/// <param name="a">Previous node.</param>
	/// <param name="b">Next node.</param>
	public void Link(DoubleLinkedListNode<T> a, DoubleLinkedListNode<T> b) {
		a.next = b;
		b.prev = a;
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear() {
		if (first == null) {
			return;
		}

		var node = first;
		// Walks forward, cutting each node behind the cursor so no detached node still points into
		// the list.
		while (node.next != null) {
			node = node.next;
			node.prev.prev = null;
			node.prev.next = null;
			node.prev.data = default(T);
		}

		// The loop stops on the tail, which has no successor, so the tail is cleared here.
		node.prev = null;
		node.next = null;
		node.data = default(T);
		first = null;
		last = null;
		nodeCount = 0;
	}

	/// <summary>
	/// Sacar el primer elemento
	/// </summary>
	public void RemoveFirst() {
		if (first == null) {
			return;
		}

		// A single node means first and last are the same, so clearing the whole list keeps both
		// ends consistent.
		if (first.next == null) {
			this.Clear();
			return;
		}

		// The old head is cut off through its successor's prev link before that link is dropped.
		var release = first.next;
		release.prev.prev = null;
		release.prev.next = null;
		release.prev.data = default(T);
		release.prev = null;

		first = release;
		nodeCount--;
	}

	/// <summary>
	/// Sacar el ultimo elemento
	/// </summary>
	public void RemoveLast() {
		if (last == null) {
			return;
		}

		// Only one node left, so first and last must both become null together.
		if (last.prev == null) {
			this.Clear();
			return;
		}

		var release = last.prev;
		release.next.prev = null;
		release.next.next = null;
		release.next.data = default(T);
		release.next = null;

		last = release;
		nodeCount--;
	}

	/// <summary>
	/// Obtiene un elemento andando de principio a fin
	/// </summary>
	/// <returns>The at from begin.</returns>
	/// <param name="ix">Ix.</param>
	public DoubleLinkedListNode<T> ElementAtFromBegin(int ix) {
		if (first == null) {
			return null;
		}

		var nodeRes = first;
		// An index past the end stops at the last node with a warning per extra step, and never
		// returns null for a list that has nodes.
		for (int i = 0; i < ix; i++) {
			if (nodeRes.next != null) {
				nodeRes = nodeRes.next;
			} else {
				Debug.LogWarning("No more elements");
			}
		}

		return nodeRes;
	}

	/// <summary>
	/// Obtiene un elemento andando de final a principio.
	/// </summary>
	/// <returns>The at from end.</returns>
	/// <param name="ix">Ix.</param>
	public DoubleLinkedListNode<T> ElementAtFromEnd(int ix) {
		if (last == null) {
			return null;
		}

		var nodeRes = last;
		// Same as walking from the start: an index past the front returns the first node, with a
		// warning for each step that is missing.
		for (int i = 0; i < ix; i++) {
			if (nodeRes.prev != null) {
				nodeRes = nodeRes.prev;
			} else {
				Debug.LogWarning("No more elements");
			}
		}

		return nodeRes;
	}

	/// <summary>
	/// Adds the first element.
	/// </summary>
	/// <param name="firstElement">First element.</param>
	private void AddFirstElement(DoubleLinkedListNode<T> firstElement){
		// Overwrites both ends and the count without unlinking anything the list held before.
		this.first 		= firstElement;
		this.last 		= firstElement;
		this.nodeCount 	= 1;
	}
}
