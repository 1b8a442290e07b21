using System.Windows.Controls;

namespace InstallerUI
{
  public partial class OptionsPage : Page
  {
    public OptionsPage()
    {
      // Builds the page's controls from its XAML; nothing else is set up here.
      InitializeComponent();
    }
  }
}
