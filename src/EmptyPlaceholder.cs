/*
 * Declares an internal class with no members, visible only inside its assembly.
 */
using UnityEngine;

internal class EmptyPlaceholder {
}
