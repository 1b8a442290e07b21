using System.Windows.Controls;

namespace InstallerUI
{
  public partial class ConfirmExitPage : Page
  {
    public ConfirmExitPage()
    {
      // Builds the page's controls from its XAML; nothing else is set up here.
      InitializeComponent();
    }
  }
}
