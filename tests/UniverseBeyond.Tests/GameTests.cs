/*
 * Plays the game through its real main window on a fresh STA thread per test, and reads results
 * back from the control's private log field and from the text of what the control draws. Play
 * types each command into the command box and raises a made-up Enter key-down. A bracketed answer
 * is queued first, and a class-wide Loaded handler later fills in and closes each "With what?"
 * dialog with it. The queue is static and shared by every test, so each bracketed answer must
 * match exactly one dialog, in order.
 */
namespace UniverseBeyond.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Xunit;

    /// <summary>
    /// Plays the game in the real main window: each command is typed into the control's box and
    /// sent with Enter, as the player does.
    /// </summary>
    public class GameTests
    {
        /// <summary>
        /// Answers for the "With what?" dialog, given in order as each dialog opens
        /// </summary>
        private static readonly Queue<string> withWhatAnswers = new Queue<string>();

        /// <summary>
        /// A static constructor runs once before the class is first used, so the handler is
        /// registered a single time for all tests.
        /// </summary>
        static GameTests()
        {
            // A class handler fires for every WithWhatPrompt that loads, including those the game
            // opens itself; without it the test thread would wait on the dialog.
            EventManager.RegisterClassHandler(typeof(WithWhatPrompt), FrameworkElement.LoadedEvent,
                new RoutedEventHandler(GameTests.withWhatPrompt_Loaded));
        }

        [Fact]
        public void StartShowsWelcomeAndFirstRoom()
        {
            GameTests.OnStaThread(() =>
            {
                MainWindow window = new MainWindow();
                MainUserControl control = (MainUserControl)window.FindName("mainUserControl");

                // The welcome is read from the log, while the first room and its guard are read
                // from the drawing that DrawnText produces.
                Assert.Contains("Welcome to Cape Canaveral!", GameTests.Log(control));
                string drawn = GameTests.DrawnText(control);
                Assert.Contains("You're outside Cape Canaveral.", drawn);
                Assert.Contains("Security guard", drawn);
                Assert.True(((MenuItem)window.FindName("menuItemSaveGame")).IsEnabled);
            });
        }

        [Fact]
        public void TypedCommandsAreParsed()
        {
            GameTests.OnStaThread(() =>
            {
                MainUserControl control = (MainUserControl)new MainWindow().FindName("mainUserControl");

                // An empty command still reaches the parser and is reported with an empty verb
                // between the quotes.
                Assert.EndsWith("I don't know how to \"DANCE\" something.\n", GameTests.Play(control, "DANCE"));
                Assert.EndsWith("I don't know what \"WOMBAT\" is.\n", GameTests.Play(control, "TAKE WOMBAT"));
                Assert.EndsWith("I don't know how to \"\" something.\n", GameTests.Play(control, ""));
                // A lowercase command is accepted, and the inventory starts empty.
                Assert.EndsWith("Nothing at all\n", GameTests.Play(control, "inventory"));
            });
        }

        [Fact]
        public void WalkthroughWinsTheGame()
        {
            GameTests.OnStaThread(() =>
            {
                MainWindow window = new MainWindow();
                MainUserControl control = (MainUserControl)window.FindName("mainUserControl");

                GameTests.Play(control, "YELL; GO GATE; TAKE PLANTS; WEAR LEAVES; SAY QMY$");
                // HELP at this point in the walkthrough prints the computer's name as the last
                // line of the log.
                Assert.EndsWith("The space ship's onboard computer is named Scotty.\n", GameTests.Play(control, "HELP"));
                GameTests.Play(control, "W; TAKE HELMET; WEAR HELMET; TAKE BELT; WEAR BELT; TAKE PISTOL; SHOOT HATCH; " +
                    "OPEN PISTOL; D; TAKE CANISTER; HOOK CANISTER; U; E; PRESS WHITE; PRESS BLUE; PRESS WHITE; BEAM UP; " +
                    "TAKE SHOVEL; E; DIG; SWITCH; W; S; DIG; OPEN CANISTER [CAN]; N; N; CUT TREES [CYLINDER]; " +
                    "LOOK STUMPS; N; JUMP; N; DIG; S; LIGHT NOZZLE [SLATE]; CUT POST [NOZZLE]; GO STUMP; DIG UP");
                // The key cannot be taken while holding the items gathered above, so six of them
                // are dropped before taking it again.
                Assert.EndsWith("You are currently holding too much. Try: TAKE INVENTORY\n", GameTests.Play(control, "TAKE KEY"));
                GameTests.Play(control, "DROP SHOVEL; DROP CYLINDER; DROP OPENER; DROP SLATE; DROP PISTOL; DROP NOZZLE; " +
                    "TAKE KEY; D; E; U; OPEN WALL; DROP KEY; PUSH WALL; FOLD PLATE; TAKE BOX; E; TAKE CENTER");
                // The countdown message appears after the move west, once the center has been
                // taken.
                Assert.Contains("You have 11 seconds!\n", GameTests.Play(control, "W"));
                GameTests.Play(control, "D; W; U; U; JUMP; S; S; BEAM DOWN; PRESS WHITE; PRESS BLUE; PRESS WHITE; SAY QMY$");

                Assert.Contains("Congratulations!  You've just won the game", GameTests.Play(control, "DROP BOX"));
                // Winning hides the command box and turns Save off, just as quitting and dying do
                // below.
                Assert.Equal(Visibility.Hidden, ((TextBox)control.FindName("textBoxCommand")).Visibility);
                Assert.False(((MenuItem)window.FindName("menuItemSaveGame")).IsEnabled);
            });
        }

        [Fact]
        public void QuitAndDeathEndTheGame()
        {
            GameTests.OnStaThread(() =>
            {
                // Each pair is a command list and a text that its ending must contain; each case
                // gets a new window, so both start from the first room.
                foreach ((string commands, string ending) in new[] { ("QUIT", "Coward!"),
                    ("YELL; GO GATE; SAY QMY$; PRESS BLUE", "The space ship destroys the planet below!") })
                {
                    MainWindow window = new MainWindow();
                    MainUserControl control = (MainUserControl)window.FindName("mainUserControl");

                    Assert.Contains(ending, GameTests.Play(control, commands));
                    Assert.Equal(Visibility.Hidden, ((TextBox)control.FindName("textBoxCommand")).Visibility);
                    Assert.False(((MenuItem)window.FindName("menuItemSaveGame")).IsEnabled);
                }
            });
        }

        /// <summary>
        /// Types each command of a "; "-separated list and presses Enter; an answer in brackets is
        /// given to the "With what?" dialog that the command opens
        /// </summary>
        /// <returns>The control's log after the last command</returns>
        private static string Play(MainUserControl control, string commands)
        {
            TextBox textBoxCommand = (TextBox)control.FindName("textBoxCommand");
            // A zero-sized source with no parent serves only as the presentation source that
            // KeyEventArgs needs, and it is disposed after the last step.
            HwndSource source = new HwndSource(0, 0, 0, 0, 0, String.Empty, IntPtr.Zero);

            foreach (string step in commands.Split("; "))
            {
                // For "OPEN CANISTER [CAN]", nAnswer is 13, so "CAN" is queued and "OPEN CANISTER"
                // is typed.
                int nAnswer = step.IndexOf(" [");
                if (nAnswer != -1)
                {
                    // The answer is queued before Enter, so it is waiting when the dialog loads
                    // during the key handling.
                    GameTests.withWhatAnswers.Enqueue(step.Substring(nAnswer + 2).TrimEnd(']'));
                }

                textBoxCommand.Text = nAnswer != -1 ? step.Substring(0, nAnswer) : step;
                textBoxCommand.RaiseEvent(new KeyEventArgs(Keyboard.PrimaryDevice, source, 0, Key.Return) { RoutedEvent = Keyboard.KeyDownEvent });
                // The control clears the box once it handles a command; text left in the box means
                // Enter was not handled.
                Assert.Equal(String.Empty, textBoxCommand.Text);
            }

            source.Dispose();
            return GameTests.Log(control);
        }

        /// <summary>
        /// The log of the control, which it draws above its input box
        /// </summary>
        private static string Log(MainUserControl control)
        {
            // Reflection on the private field couples the tests to its name; if it is renamed,
            // GetField returns null and the call throws.
            return (string)typeof(MainUserControl).GetField("szActionDescription", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
        }

        /// <summary>
        /// Lays the control out, so that it draws itself, and returns the text of that drawing
        /// </summary>
        private static string DrawnText(MainUserControl control)
        {
            // Layout at 720 by 480 makes the control render, after which GetDrawing returns the
            // content it drew.
            control.Measure(new Size(720, 480));
            control.Arrange(new Rect(0, 0, 720, 480));
            return GameTests.TextOf(VisualTreeHelper.GetDrawing(control));
        }

        private static string TextOf(Drawing drawing)
        {
            // Text is gathered from glyph runs in drawing order, recursing through groups; any
            // other drawing adds nothing.
            if (drawing is GlyphRunDrawing glyphRunDrawing)
            {
                return new string(glyphRunDrawing.GlyphRun.Characters.ToArray());
            }

            return drawing is DrawingGroup group ? String.Concat(group.Children.Select(GameTests.TextOf)) : String.Empty;
        }

        /// <summary>
        /// Answers the modal "With what?" dialog as soon as it opens
        /// </summary>
        private static void withWhatPrompt_Loaded(object sender, RoutedEventArgs e)
        {
            WithWhatPrompt wwp = (WithWhatPrompt)sender;
            ((TextBox)wwp.FindName("textBoxResponse")).Text = GameTests.withWhatAnswers.Dequeue();
            // Closing the dialog lets the game's command handling go on with the answer.
            wwp.Close();
        }

        /// <summary>
        /// Runs a test's body on an STA thread, as WPF needs, and rethrows what it throws
        /// </summary>
        private static void OnStaThread(Action body)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    body();
                }
                catch (Exception ex)
                {
                    // The exception is kept, because one thrown on this thread would not reach
                    // xUnit.
                    failure = ex;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            if (failure != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the original stack trace, so the
                // failing assertion is reported from the body.
                ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }
    }
}
