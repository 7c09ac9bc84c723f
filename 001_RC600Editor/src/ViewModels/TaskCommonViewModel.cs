using RC600_Editor.Classes;

namespace RC600_Editor.ViewModels;

/// <summary>
/// View model for the common task section: the memory's note, tempo, beat, measure length and
/// master level, each the RcValue the memory holds for it, or null.
/// </summary>
public class TaskCommonViewModel : TaskSectionViewModelBase
{
    private RcValue _editorNote;
    private RcValue _tempo;
    private RcValue _timeSignature;
    private RcValue _measureLength;
    private RcValue _memoryLevel;

    public RcValue EditorNote { get => _editorNote; private set => SetProperty(ref _editorNote, value); }
    public RcValue Tempo { get => _tempo; private set => SetProperty(ref _tempo, value); }
    public RcValue TimeSignature { get => _timeSignature; private set => SetProperty(ref _timeSignature, value); }
    public RcValue MeasureLength { get => _measureLength; private set => SetProperty(ref _measureLength, value); }
    public RcValue MemoryLevel { get => _memoryLevel; private set => SetProperty(ref _memoryLevel, value); }

    protected override void PopulateValues()
    {
        EditorNote = Memory?.Notes.FirstOrDefault();
        Tempo = Memory?.GetRcValue("mem", "MASTER", "A");
        MeasureLength = Memory?.GetRcValue("mem", "MASTER", "B");
        TimeSignature = Memory?.GetRcValue("mem", "RHYTHM", "F");
        MemoryLevel = Memory?.GetRcValue("mem", "MIXER", "V");
    }
}
