using Microsoft.Maui.Graphics; // Required for Size type

namespace Syncfusion.Maui.TreeView
{
    /// <summary>
    /// Provides extension methods for the <see cref="Microsoft.Maui.Devices.DisplayInfo"/> struct to retrieve device metrics.
    /// </summary>
    /// <example>
    /// <code language="csharp">
    /// var displayInfo = DeviceDisplay.MainDisplayInfo;
    /// Size scaledSize = displayInfo.GetScaledScreenSize();
    /// double widthInDp = scaledSize.Width;   // Width in dp
    /// double heightInDp = scaledSize.Height; // Height in dp
    /// </code>
    /// </example>
    internal static class DeviceDisplayInfoExtensions
    {
        /// <summary>
        /// Calculates the screen size in density-independent pixels (dp) by combining 
        /// the physical dimensions and pixel density.
        /// </summary>
        /// <param name="info">The <see cref="Microsoft.Maui.Devices.DisplayInfo"/> instance containing 
        /// display metrics (from DeviceDisplay.MainDisplayInfo)</param>
        /// <returns>A <see cref="Size"/> representing the screen dimensions (width and height in dp)</returns>
        public static Size GetScaledScreenSize(this Microsoft.Maui.Devices.DisplayInfo info)
        {
            // Width dimension division using pixel density to convert pixels to density-independent pixels
            return new Size(info.Width / info.Density, info.Height / info.Density);
        }
    }
}
