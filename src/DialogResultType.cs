namespace ASADedicatedManager
{
    /// <summary>
    /// The answer of a ConfirmationDialog; Timeout means its countdown ran out unanswered.
    /// </summary>
    public enum DialogResultType
    {
        Yes,
        No,
        Timeout
    }
}
