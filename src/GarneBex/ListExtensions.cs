using System;
using System.Collections.Generic;
using System.Linq;

namespace GarneBex {
  /// <summary>
  /// Class with extension methods on generic lists
  /// </summary>
  /// <typeparam name="T">The type of elements in the generic list</typeparam>
  public class ListExtensions<T> {
    /// <summary>
    /// Method clears the list and adds one element
    /// </summary>
    /// <param name="self">List being extended</param>
    /// <param name="aElement">Element to add to the cleared list</param>
    public static void Replace(List<T> self, T aElement) {
      // Any element already in the list is dropped, including duplicates, so afterwards the list
      // always holds exactly one item.
      self.Clear();
      self.Add(aElement);
    }

    /// <summary>
    /// Method clears the list and adds a group of elements
    /// </summary>
    /// <param name="self">List being extended</param>
    /// <param name="aElements">Enumerable with elements to add to the cleared list</param>
    public static void Replace(List<T> self, IEnumerable<T> aElements) {
      // The list is cleared even when aElements is null, so a null enumerable leaves the list
      // empty rather than unchanged.
      self.Clear();
      if (aElements != null)
        self.AddRange(aElements);
    }

    /// <summary>
    /// Method adds the element if it isn't contained in the list
    /// </summary>
    /// <param name="self">List being extended</param>
    /// <param name="aElement">Element to add if not already contained in the list</param>
    public static void AddUnique(List<T> self, T aElement) {
      // Contains uses the default equality comparer of T, so two distinct objects that compare
      // equal count as already present.
      if (!self.Contains(aElement))
        self.Add(aElement);
    }

    /// <summary>
    /// Method adds the elements in the enumerable that are not already contained in the list
    /// </summary>
    /// <param name="self">List being extended</param>
    /// <param name="aElements">Enumerable with elements to add if not already contained in the list</param>
    public static void AddUnique(List<T> self, IEnumerable<T> aElements) {
      // Each element is checked against the list as it grows, so duplicates inside aElements are
      // also added only once.
      if (aElements != null)
        foreach (var el in aElements)
          AddUnique(self, el);
    }

    /// <summary>
    /// Removes element or all occurrences of element in list
    /// </summary>
    /// <param name="self">List being extended</param>
    /// <param name="aElement">Element to remove from the list</param>
    /// <param name="aAll">True to remove all occurrences</param>
    public static void RemoveItem(List<T> self, T aElement, bool aAll = true) {
      // IndexOf is called again after every removal because RemoveAt shifts the later items down,
      // so a stored index would go stale.
      for (var lIdx = self.IndexOf(aElement); lIdx >= 0; lIdx = self.IndexOf(aElement)) {
        self.RemoveAt(lIdx);
        // With aAll false only the first occurrence, the one with the lowest index, is removed.
        if (!aAll)
          break;
      }
    }

    /// <summary>
    /// Removes each element in the IEnumerable from the list, and optionally for all occurrences
    /// </summary>
    /// <param name="self">List being extended</param>
    /// <param name="aElements">Enumerable with elements to remove from the list</param>
    /// <param name="aAll">True to remove all occurrences</param>
    public static void RemoveItem(List<T> self, IEnumerable<T> aElements, bool aAll = true) {
      // A null enumerable is ignored, and the list is left unchanged.
      if (aElements != null) {
          foreach (var el in aElements)
              RemoveItem(self, el, aAll);
      }
    }
  }
}
