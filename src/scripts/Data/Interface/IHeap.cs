/*
 * Heap element contract: items compare to one another and carry their own heap position.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public interface IHeapItem<T> : IComparable<T> {
  int heapIndex {
    get;
    set;
  }
}
