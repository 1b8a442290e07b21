using System.Windows.Controls;

namespace InstallerUI
{
  public partial class ConsentPage : Page
  {
    public ConsentPage()
    {
      // Builds the page's controls from its XAML; nothing else is set up here.
      InitializeComponent();
    }
  }
}
