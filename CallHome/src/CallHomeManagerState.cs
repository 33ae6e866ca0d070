namespace CallHome
{
    /// <summary>
    /// What call home keeps between runs in the call-home settings file (XML): the licence of this
    /// computer.
    /// </summary>
    public class CallHomeManagerState
    {
        public string LicenseKey { get; set; }
    }
}
