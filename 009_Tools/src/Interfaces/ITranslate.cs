namespace Tools.Interfaces
{
    /// <summary>
    /// Texts that the libraries show and the program translates.
    /// </summary>
    public interface ITranslate
    {
        string NotAssigned { get; }

        string UnknownDevice { get; }
    }
}
