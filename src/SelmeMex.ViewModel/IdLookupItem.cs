namespace SelmeMex.ViewModel;

/// <summary>
/// An id and display name for pickers; ToString returns the name, which is what the boxes show.
/// </summary>
public sealed record IdLookupItem(long Id, string Name)
{
    public override string ToString() => Name;
}
