using UnityEngine;

/// <summary>
/// Estructura doblemente enlazada
/// </summary>
public class DoubleLinkedListNode<T> {
	/// <summary>
	/// Links are public, so code outside the list can change them without updating the list's count
	/// or ends.
	/// </summary>
	public DoubleLinkedListNode<T> prev;
	public DoubleLinkedListNode<T> next;
	public T data;

    /// <summary>
    /// Initializes a new instance of the <see cref="DoubleLinkedListNode{T}"/> class.
    /// </summary>
    public DoubleLinkedListNode() {
    }
    /// <summary>
	/// Initializes a new instance of the <see cref="DoubleLinkedListNode{T}"/> class.
	/// </summary>
	/// <param name="data">Element value.</param>
	public DoubleLinkedListNode(T data) {
		this.data = data;
	}
}
