/// <summary>
/// Three filter choices, held by the editor state's depth-selection filter setting.
/// </summary>
public enum ESelectionTypeFilter {
	Renderes,
	Colliders,
	All
}
