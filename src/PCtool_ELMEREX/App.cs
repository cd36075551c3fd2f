using System.Windows;

namespace PCtool_ELMEREX
{
    public partial class App : Application
    {
    }
}
