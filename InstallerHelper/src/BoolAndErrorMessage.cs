namespace InstallerHelper
{
  //---------------------------------------------------------------------------
  /// <summary>
  /// The result of a check, with the reason when it could not be made.
  /// </summary>
  internal class BoolAndErrorMessage
  {
    public bool Bool;
    public string ErrorMessage = string.Empty;
  }
  //---------------------------------------------------------------------------
}
