using Microsoft.Maui.Controls;
using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class MemoryManagerPage : ContentView, IHostedView
{
    /// <summary>
    /// Builds the tick grid in code rather than XAML. None of the bindings name a source, so they
    /// resolve against the inherited BindingContext, which must expose the MemoryManagerSettings
    /// members named here. If the context is null, the boxes start unticked and the buttons do
    /// nothing.
    /// </summary>
    private View BuildMemoryManagerSections()
    {
        var root = new VerticalStackLayout { Spacing = 6 };

        // Children render left to right in the order they are added, so slots 09 to 16 appear in
        // ascending order, followed by their "All" button.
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

        // This tick sits on its own row, outside the per-bank rows.
        root.Children.Add(BoundCheckBox(nameof(MemoryManagerSettings.CopyAllSettings)));

        var headers = new HorizontalStackLayout { Spacing = 8 };
        // The header background follows the settings' brush, so a theme change repaints it without
        // rebuilding the page.
        headers.SetBinding(VisualElement.BackgroundProperty, new Binding(nameof(MemoryManagerSettings.BackgroundBrush)));
        // Header order A to D matches the order of the bank rows added below it.
        headers.Children.Add(ColoredLabel("Bank A"));
        headers.Children.Add(ColoredLabel("Bank B"));
        headers.Children.Add(ColoredLabel("Bank C"));
        headers.Children.Add(ColoredLabel("Bank D"));
        root.Children.Add(headers);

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
        root.Children.Add(bankD);

        return root;
    }

    /// <summary>
    /// The path comes from nameof, so renaming a settings property breaks the build instead of
    /// silently breaking the binding.
    /// </summary>
    private static CheckBox BoundCheckBox(string path)
    {
        var box = new CheckBox();
        // TwoWay is required here. With the default mode for IsChecked, ticking a box would not
        // write back to the settings.
        box.SetBinding(CheckBox.IsCheckedProperty, new Binding(path, BindingMode.TwoWay));
        return box;
    }

    private static Button BoundButton(string text, string commandPath)
    {
        var button = new Button { Text = text };
        // The command comes from the binding context. If the property is missing, the button shows
        // but does nothing.
        button.SetBinding(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    private static Label ColoredLabel(string text)
    {
        var label = new Label { Text = text };
        // The colour comes from the context rather than being fixed here, so labels follow the
        // current theme.
        label.SetBinding(Label.TextColorProperty, new Binding(nameof(MemoryManagerSettings.LabelTextColor)));
        return label;
    }
}
