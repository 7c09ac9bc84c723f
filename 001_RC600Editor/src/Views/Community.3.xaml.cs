using RC600_Editor.Classes;

namespace RC600_Editor.Views;

public partial class Community : ContentView {
  private sealed partial class MemberHeaderTemplate {
    /// <summary>Loads the member header (display name + resource count)</summary>
    /// <returns>The member header object</returns>
    internal object LoadDataTemplate() {
      HorizontalStackLayout header = new HorizontalStackLayout {
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };
      // Rebinds the header to the selected member so both labels inherit it as context and update
      // when the selection changes. The inherited context must be a CommunitySession.
      header.SetBinding(BindableObject.BindingContextProperty, static (CommunitySession session) => session.SelectedCommunityMember);

      Label nameLabel = new Label {
        TextColor = Colors.GhostWhite,
        FontSize = 16,
        FontAttributes = FontAttributes.Bold,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };
      nameLabel.SetBinding(Label.TextProperty, static (CommunityMember member) => member.DisplayName);
      header.Children.Add(nameLabel);

      Label countLabel = new Label {
        TextColor = Colors.GhostWhite,
        FontSize = 16,
        FontAttributes = FontAttributes.Bold,
        VerticalOptions = LayoutOptions.Center,
        HorizontalOptions = LayoutOptions.Center
      };
      // The leading space separates the count from the name, since the stack sets no spacing. A
      // count of 3 shows " (3)".
      countLabel.SetBinding(Label.TextProperty, static (CommunityMember member) => member.ResourceCount, stringFormat: " ({0})");
      header.Children.Add(countLabel);

      return header;
    }
  }
}
