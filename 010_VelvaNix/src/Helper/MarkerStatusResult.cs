namespace VelvaNix.Helper
{
    /// <summary>
    /// What MarkerHelper.RemoveExistingMarkerFromLiveMeasurement did with a marker of the same name:
    /// Shuffle = removed (moved), Cancel = the user declined, New = there was none.
    /// </summary>
    public enum MarkerStatusResult
    {
        New,
        Cancel,
        Shuffle
    }
}
