/*
 * Describes an RC file through its names, data and WAV directories, memory id, drag and selection
 * flags and XML validity flags, with an asynchronous Save and a ReLoad.
 */
namespace RC600_Editor.Classes;

public interface IRcFile
{
	string Name { get; set; }
	string MemoryName { get; set; }
	string HardwareName { get; set; }
	string FileName { get; set; }
	string FileNameA { get; }
	string FileNameB { get; }
	string DataDir { get; set; }
	string WavDir { get; set; }
	int MemoryId { get; set; }
	bool IsBeingDragged { get; set; }
	bool IsBeingDraggedOver { get; set; }
	bool IsSelected { get; set; }
	bool IsMemoryFile { get; }
	bool HasValidXml { get; set; }
	bool HadCorruptXml { get; set; }

	Task Save();
	void ReLoad();
}
