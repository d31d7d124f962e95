/*
 * Shows a prompt label whose text the caller sets, collects typed text in a text box and offers it
 * through Response after the OK button closes the window.
 */
using System.Windows;

namespace UniverseBeyond {
    public partial class WithWhatPrompt : Window {
        public WithWhatPrompt() : base() {
            this.InitializeComponent();
            // Focus is set after InitializeComponent, so the text box exists and typing goes
            // straight into it.
            this.textBoxResponse.Focus();
        }

        public string Response {
            get
            {
                return this.textBoxResponse.Text;
            }
        }

        public string PromptText {
            set {
                this.labelWithWhat.Content = value;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e) {
            // End modality.
            Close();
        }
    }
}
