/*
 * Contract for a USB helper that connects, disconnects and reports whether it is connected.
 */
namespace RC600_Editor.Classes;

public interface IUsbDriverHelper
{
    void Connect();
    void Diconnect();
    bool IsConnected { get; }
}
