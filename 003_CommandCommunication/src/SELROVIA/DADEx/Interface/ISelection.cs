namespace SELROVIA.DADEx.Interface
{
    /// <summary>
    /// A value that can be chosen for a table or graph.
    /// </summary>
    public interface ISelection
    {
        string Name { get; }

        string Unit { get; }

        int ValueID { get; }

        bool IsAddItem { get; }
    }
}
