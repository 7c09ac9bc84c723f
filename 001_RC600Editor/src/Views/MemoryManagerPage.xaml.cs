/*
 * Loads the memory manager settings from a file and makes them the page's BindingContext, then
 * ties the page's checkboxes, buttons and labels to properties and commands of those settings. The
 * XAML-declared controls are found by name and bound through reflection when the Loaded event
 * fires. A second group of rows is built in code on first activation. All bindings use plain
 * property paths with no Source, so they resolve against whatever BindingContext the page
 * currently holds, whenever it is set.
 */
using System.Linq;
using System.Reflection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class MemoryManagerPage : ContentView, IHostedView
{
    /// <summary>
    /// The Loaded handler is never removed, so each Loaded event runs the wiring again, reloads the
    /// settings from disk and replaces the BindingContext.
    /// </summary>
    public MemoryManagerPage()
    {
        InitializeComponent();

        // Отложенная инициализация - привязки настраиваются по событию Loaded,
        // когда все именованные элементы уже созданы
        this.Loaded += (s, e) => WireAllPedalCheckboxes();
    }


    /// <summary>
    /// Any failure in a single control is logged and skipped, and the remaining controls are still
    /// bound; an exception before the inner calls is caught by the outer handler, so nothing here
    /// reaches the caller.
    /// </summary>
    private void WireAllPedalCheckboxes()
    {
        try
        {
            string settingsPath = PathManager.GetMemoryManagerSettingsPath();
            var settings = MemoryManagerSettings.Load(settingsPath);
            // Setting the context before any binding is made lets every control bind against the
            // freshly loaded settings object, which the children inherit through the visual tree.
            this.BindingContext = settings;

            // Logs the settings type, one pedal value and the config path, so the log shows which
            // file and values were actually loaded.
            SettingsManager.DebugLog($"[MemMgr] BindingContext set: type={settings.GetType().Name}, M1p1={settings.Mode1_Pedal1}, cfg={settings.ConfigFilePath}");

            // Универсальный метод: находит элемент и биндит его свойство к свойству настроек через reflection
            void Bind(string name, string targetProperty, string path, BindingMode mode)
            {
                try
                {
                    // FindByName gives null for a name not in this page's namescope, and the cast
                    // gives null for a non-bindable element; both end in the same log line and
                    // only this control is skipped.
                    var control = this.FindByName(name) as BindableObject;
                    if (control is null)
                    {
                        SettingsManager.DebugLog($"[MemMgr] [{name}] NOT FOUND via FindByName");
                        return;
                    }

                    // Найдём BindableProperty целевого свойства через reflection
                    var type = control.GetType();
                    // Relies on the convention that a bindable property X is exposed as a public
                    // static field XProperty: "IsChecked" looks up IsCheckedProperty.
                    // FlattenHierarchy lets the lookup also find a field declared on a base type
                    // of the control.
                    var propertyField = type.GetField(targetProperty + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                    // A missing field and a field that holds something other than a
                    // BindableProperty are treated alike: log and skip.
                    if (propertyField?.GetValue(null) is not BindableProperty property)
                    {
                        SettingsManager.DebugLog($"[MemMgr] [{name}] no {targetProperty} property (type={type.Name})");
                        return;
                    }

                    // Источник привязки - BindingContext (настройки)
                    control.SetBinding(property, new Binding(path, mode));
                    SettingsManager.DebugLog($"[MemMgr] [{name}] BOUND OK (prop={targetProperty}, path={path})");
                }
                catch (Exception ex)
                {
                    // The catch sits inside Bind so one failing control does not stop the rest of
                    // the list.
                    SettingsManager.DebugLog($"[MemMgr] [{name}] BIND ERROR: {ex.GetType().Name}: {ex.Message}");
                }
            }

            // TwoWay makes ticking a box write the value back into the settings, not only display
            // it.
            void BindPedal(string name, string path) => Bind(name, "IsChecked", path, BindingMode.TwoWay);
            // Default mode uses whatever default binding mode the Command property declares on
            // that control's type.
            void BindCommand(string name, string path) => Bind(name, "Command", path, BindingMode.Default);

            foreach (var label in this.GetVisualTreeDescendants().OfType<Label>())
            {
                // Only labels whose TextColor was not set locally are bound, so colors given
                // explicitly in XAML are kept. The scan covers only the labels present in the
                // visual tree at this moment.
                if (!label.IsSet(Label.TextColorProperty))
                    label.SetBinding(Label.TextColorProperty, new Binding(nameof(MemoryManagerSettings.LabelTextColor)));
            }

            // Each mode has nine pedal checkboxes named chkModeNPedalK, bound to ModeN_PedalK.
            BindPedal("chkMode1Pedal1", nameof(MemoryManagerSettings.Mode1_Pedal1));
            BindPedal("chkMode1Pedal2", nameof(MemoryManagerSettings.Mode1_Pedal2));
            BindPedal("chkMode1Pedal3", nameof(MemoryManagerSettings.Mode1_Pedal3));
            BindPedal("chkMode1Pedal4", nameof(MemoryManagerSettings.Mode1_Pedal4));
            BindPedal("chkMode1Pedal5", nameof(MemoryManagerSettings.Mode1_Pedal5));
            BindPedal("chkMode1Pedal6", nameof(MemoryManagerSettings.Mode1_Pedal6));
            BindPedal("chkMode1Pedal7", nameof(MemoryManagerSettings.Mode1_Pedal7));
            BindPedal("chkMode1Pedal8", nameof(MemoryManagerSettings.Mode1_Pedal8));
            BindPedal("chkMode1Pedal9", nameof(MemoryManagerSettings.Mode1_Pedal9));
            // Despite the chk prefix, this control is bound on its Command property; Bind resolves
            // that property on the control's actual type and logs if it has none.
            BindCommand("chkMode1PedalsAll", nameof(MemoryManagerSettings.ToggleAllmode1PedalsCommand));

            BindPedal("chkMode2Pedal1", nameof(MemoryManagerSettings.Mode2_Pedal1));
            BindPedal("chkMode2Pedal2", nameof(MemoryManagerSettings.Mode2_Pedal2));
            BindPedal("chkMode2Pedal3", nameof(MemoryManagerSettings.Mode2_Pedal3));
            BindPedal("chkMode2Pedal4", nameof(MemoryManagerSettings.Mode2_Pedal4));
            BindPedal("chkMode2Pedal5", nameof(MemoryManagerSettings.Mode2_Pedal5));
            BindPedal("chkMode2Pedal6", nameof(MemoryManagerSettings.Mode2_Pedal6));
            BindPedal("chkMode2Pedal7", nameof(MemoryManagerSettings.Mode2_Pedal7));
            BindPedal("chkMode2Pedal8", nameof(MemoryManagerSettings.Mode2_Pedal8));
            BindPedal("chkMode2Pedal9", nameof(MemoryManagerSettings.Mode2_Pedal9));
            BindCommand("chkMode2PedalsAll", nameof(MemoryManagerSettings.ToggleAllmode2PedalsCommand));

            BindPedal("chkMode3Pedal1", nameof(MemoryManagerSettings.Mode3_Pedal1));
            BindPedal("chkMode3Pedal2", nameof(MemoryManagerSettings.Mode3_Pedal2));
            BindPedal("chkMode3Pedal3", nameof(MemoryManagerSettings.Mode3_Pedal3));
            BindPedal("chkMode3Pedal4", nameof(MemoryManagerSettings.Mode3_Pedal4));
            BindPedal("chkMode3Pedal5", nameof(MemoryManagerSettings.Mode3_Pedal5));
            BindPedal("chkMode3Pedal6", nameof(MemoryManagerSettings.Mode3_Pedal6));
            BindPedal("chkMode3Pedal7", nameof(MemoryManagerSettings.Mode3_Pedal7));
            BindPedal("chkMode3Pedal8", nameof(MemoryManagerSettings.Mode3_Pedal8));
            BindPedal("chkMode3Pedal9", nameof(MemoryManagerSettings.Mode3_Pedal9));
            BindCommand("chkMode3PedalsAll", nameof(MemoryManagerSettings.ToggleAllmode3PedalsCommand));

            // The Ext group maps chkExt1PedalK to Ext_PedalK, plus one expression pedal, and has
            // no All control here.
            BindPedal("chkExt1Pedal1", nameof(MemoryManagerSettings.Ext_Pedal1));
            BindPedal("chkExt1Pedal2", nameof(MemoryManagerSettings.Ext_Pedal2));
            BindPedal("chkExt1Pedal3", nameof(MemoryManagerSettings.Ext_Pedal3));
            BindPedal("chkExt1Pedal4", nameof(MemoryManagerSettings.Ext_Pedal4));
            BindPedal("chkExt1ExpPedal1", nameof(MemoryManagerSettings.Ext_ExpPedal1));
            SettingsManager.DebugLog($"[MemMgr] All checkbox bindings done");
        }
        catch (Exception ex)
        {
            // If loading the settings throws, no binding is made and the BindingContext keeps its
            // previous value.
            SettingsManager.DebugLog($"[MemMgr] WireAllCheckboxes ERROR: {ex.GetType().Name}: {ex.Message}");
        }
    }

    /// <summary>Shows the code-built sections the first time the page is shown.</summary>
    public Task OnActivatedAsync()
    {
        // The sections are built only while Content is null, so later activations reuse the same
        // controls. There is no asynchronous work, so a completed task is returned.
        memoryManagerSections.Content ??= BuildMemoryManagerSections();
        return Task.CompletedTask;
    }

    /// <summary>
    /// None of these controls sets a Source, so they bind against the BindingContext they inherit
    /// once placed in memoryManagerSections.
    /// </summary>
    private View BuildMemoryManagerSections()
    {
        var root = new VerticalStackLayout { Spacing = 6 };

        // One row holds the Assign_09 to Assign_16 checkboxes followed by an All button bound to
        // the assigns toggle command.
        var assigns = new HorizontalStackLayout { Spacing = 4 };
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_09)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_10)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_11)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_12)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_13)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_14)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_15)));
        assigns.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.Assign_16)));
        assigns.Children.Add(BoundButton("All", nameof(MemoryManagerSettings.ToggleAllAssignsCommand)));
        root.Children.Add(assigns);

        // CopyAllSettings gets a row of its own, with no label or toggle button.
        root.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.CopyAllSettings)));

        var headers = new HorizontalStackLayout { Spacing = 8 };
        // The header row's background follows BackgroundBrush in the settings, and each header
        // label follows LabelTextColor.
        headers.SetBinding(VisualElement.BackgroundProperty, new Binding(nameof(MemoryManagerSettings.BackgroundBrush)));
        headers.Children.Add(ColoredLabel("Bank A"));
        headers.Children.Add(ColoredLabel("Bank B"));
        headers.Children.Add(ColoredLabel("Bank C"));
        headers.Children.Add(ColoredLabel("Bank D"));
        root.Children.Add(headers);

        // Each bank row has the same layout: the bank-settings box, pedals A to D, then an All
        // button bound to that bank's toggle command.
        var bankA = new HorizontalStackLayout { Spacing = 4 };
        bankA.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankA_BankSettings)));
        bankA.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankA_PedalA)));
        bankA.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankA_PedalB)));
        bankA.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankA_PedalC)));
        bankA.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankA_PedalD)));
        bankA.Children.Add(BoundButton("All", nameof(MemoryManagerSettings.ToggleAlliFxBankACommand)));
        root.Children.Add(bankA);

        var bankB = new HorizontalStackLayout { Spacing = 4 };
        bankB.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankB_BankSettings)));
        bankB.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankB_PedalA)));
        bankB.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankB_PedalB)));
        bankB.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankB_PedalC)));
        bankB.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankB_PedalD)));
        bankB.Children.Add(BoundButton("All", nameof(MemoryManagerSettings.ToggleAlliFxBankBCommand)));
        root.Children.Add(bankB);

        var bankC = new HorizontalStackLayout { Spacing = 4 };
        bankC.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankC_BankSettings)));
        bankC.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankC_PedalA)));
        bankC.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankC_PedalB)));
        bankC.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankC_PedalC)));
        bankC.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankC_PedalD)));
        bankC.Children.Add(BoundButton("All", nameof(MemoryManagerSettings.ToggleAlliFxBankCCommand)));
        root.Children.Add(bankC);

        var bankD = new HorizontalStackLayout { Spacing = 4 };
        bankD.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankD_BankSettings)));
        bankD.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankD_PedalA)));
        bankD.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankD_PedalB)));
        bankD.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankD_PedalC)));
        bankD.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.IFx_BankD_PedalD)));
        bankD.Children.Add(BoundButton("All", nameof(MemoryManagerSettings.ToggleAlliFxBankDCommand)));
        root.Children.Add(bankD);

        return root;
    }

    /// <summary>
    /// TwoWay so the box both shows and updates the settings property named by path.
    /// </summary>
    private static CheckBox BoundCheckBox(string path)
    {
        var box = new CheckBox();
        box.SetBinding(CheckBox.IsCheckedProperty, new Binding(path, BindingMode.TwoWay));
        return box;
    }

    /// <summary>
    /// Text is fixed here; only the Command comes from the settings.
    /// </summary>
    private static Button BoundButton(string text, string commandPath)
    {
        var button = new Button { Text = text };
        button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// The color is bound here explicitly, because these labels do not depend on the Loaded-time
    /// label scan to get LabelTextColor.
    /// </summary>
    private static Label ColoredLabel(string text)
    {
        var label = new Label { Text = text };
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(MemoryManagerSettings.LabelTextColor)));
        return label;
    }
}
