using System.Windows;

namespace StudioLogViewer {
    public partial class App : Application {
    }
}
