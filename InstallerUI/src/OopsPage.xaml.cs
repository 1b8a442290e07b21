using System.Windows.Controls;

namespace InstallerUI
{
  public partial class OopsPage : Page
  {
    public OopsPage()
    {
      // Builds the page's controls from its XAML; nothing else is set up here.
      InitializeComponent();
    }
  }
}
