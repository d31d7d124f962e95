using System.Windows;

namespace UniverseBeyond {
    public partial class MainWindow : Window {
        public MainWindow() : base() {
            this.InitializeComponent();
            this.mainUserControl.owner = this;
        }

        /// <summary>
        /// Called by the control: off when the adventure ends, on again when a load revives it.
        /// </summary>
        public void EnableSaveGameMenuItem(bool enable) {
            this.menuItemSaveGame.IsEnabled = enable;
        }

        private void menuItemLoadGame_Click(object sender, RoutedEventArgs e) {
            this.mainUserControl.LoadGame();
        }

        private void menuItemSaveGame_Click(object sender, RoutedEventArgs e) {
            this.mainUserControl.SaveGame();
        }
    }
}
