namespace libInterface
{
    /// <summary>
    /// Implemented by the optional customUI.dll beside the program, which the host looks up with
    /// plugInHandler.getUserInterface.
    /// </summary>
    public interface ICustomUI
    {
    }
}
