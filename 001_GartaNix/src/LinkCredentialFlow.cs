/// <summary>
/// Credential link flows numbered from NO_LINK = 0 in declaration order.
/// </summary>
public enum LinkCredentialFlow
{
    NO_LINK = 0,
    SINGLE_DEVICE,
    MULTIPLE_DEVICES,
}
