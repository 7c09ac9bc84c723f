/*
 * Identifies the device as RC600 or RC505mk2, or as Both or Unknown.
 */
namespace RC600_Editor.Classes;

public enum RcDeviceType
{
	RC600,
	RC505mk2,
	Both,
	Unknown
}
