namespace Maiden
{
    /// <summary>
    /// Gives a plain form (dictionaries, lists and values) of the object, as saved and snapshotted.
    /// </summary>
    public interface Rawable
    {
        object Raw();
    }
}
