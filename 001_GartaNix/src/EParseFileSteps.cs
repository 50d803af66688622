/// <summary>
/// Parse steps numbered ReadID = 0, then ReadValue = 1.
/// </summary>
internal enum EParseFileSteps
{
    ReadID = 0,
    ReadValue,
}
