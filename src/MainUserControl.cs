/*
 * Runs a text adventure inside a WPF user control. The player types a command into a text box, and
 * pressing Return parses it into a verb number and a noun, sends it to one of the verb handlers,
 * and then rebuilds the room description. All game state lives in fields that every handler
 * shares: the current room, the room table with its exits, the object table whose room field
 * places each object (0 is out of play, 18 is carried), the viewscreen state, the hooked-canister
 * flag and a countdown. Handlers report by appending to a running action log, which is trimmed and
 * then painted together with the room description in OnRender. A game ends by hiding the command
 * box, which also turns saving into a no-op, and a game can be written to or read back from a save
 * file with one value per line.
 */
namespace UniverseBeyond
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for MainUserControl.xaml
    /// </summary>
    public partial class MainUserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Reference to the owner of this user control
        /// </summary>
        public MainWindow owner = null;
        
        /// <summary>
        /// Room panel text, rebuilt from scratch by show_room after each command and drawn at the
        /// top of the control.
        /// </summary>
        private string szRoomDescription = null;
        /// <summary>
        /// Running log of echoed commands and responses. Handlers only append to it, and
        /// trim_action_text drops its oldest lines once it passes 2048 characters.
        /// </summary>
        private string szActionDescription = null;
        /// <summary>
        /// Index into p of the player's room, starting at 1. Moves change it by copying a number
        /// out of an exit array, and some verbs set it directly.
        /// </summary>
        private int cp; /* current place */
        /// <summary>
        /// Room table used from index 1 to 17. Index 0 is unused, so 0 can mean "no exit" in the
        /// exit arrays.
        /// </summary>
        private place[] p; /* descriptions of places */
        /// <summary>
        /// Object table used from index 1 to 39. Each entry's room is a room number, 0 when the
        /// object is not in play, or 18 when the player carries it, so moving, taking or removing
        /// an object is done by assigning its room.
        /// </summary>
        private adventure_object[] ob; /* descriptions of objects */
        /// <summary>
        /// Set by HOOK, and cleared when the belt or a canister is dropped or the belt is removed.
        /// While it is false, show_room kills the player in rooms 6 and above, except rooms 12 to
        /// 15.
        /// </summary>
        private bool canisterHooked = false;
        /// <summary>
        /// Commands left before the game ends, where 0 means no countdown. Taking the center of the
        /// universe sets it to 12, input_command counts it down, and crossing universes with the
        /// blue button clears it.
        /// </summary>
        private int turnsRemaining = 0;
        /// <summary>
        /// Noun codes in the same order as the object1 word list in input_command, so a code's
        /// integer value is its index in that list. none is 0 and last is a sentinel one past the
        /// final word. NORT through DOWN must stay consecutive and in exit order, because verb_go
        /// subtracts NORT to get an exit index.
        /// </summary>
        private enum NounType
        {
            none,
            GUAR,GATE,SPAC,SHIP,SCIE,VIEW,BLUE,WHIT,BUTT,
            PLAN,LEAV,HELM,BELT,CANI,HATC,SHOV,CYLI,PIST,TREE,
            STUM,HAND,NOZZ,SLAT,RAVI,POST,KEY,WALL,PLAT,BOX,
            CAN,OPEN,CENT,UNIV,NORT,SOUT,EAST,WEST,UP,DOWN,
            QMY_dollar_sign,RADI,POWE,last
        };
        /// <summary>
        /// What the ship's viewscreen shows, which also stands for where the ship is. WHITE toggles
        /// Earth with MilkyWay and RepellingUniverse with AntiGravOrbit, while BLUE crosses between
        /// MilkyWay and RepellingUniverse. The save file stores the state as an integer, so
        /// reordering these values changes what existing save files mean.
        /// </summary>
        private enum ViewscreenState
        {
          Earth, MilkyWay,RepellingUniverse,AntiGravOrbit
        };
       
        private ViewscreenState viewscreenState = ViewscreenState.Earth;
        /// <summary>
        /// The verb word exactly as typed, with its original case and length. Messages such as
        /// "[verb] what?" use it, and verb_drop uses it to tell PUT apart from DROP.
        /// </summary>
        private string verb_str;
        /// <summary>
        /// All text after the verb, possibly several words. SAY, YELL, FIRE, FOLD and LIGHT echo
        /// it, but only its first four characters choose the noun.
        /// </summary>
        private string noun_str;

        /// <summary>
        /// A location in the game, with its exits (north, south, east, west, up, down)
        /// </summary>
        private struct place
        {
            /// <summary>
            /// Text shown as the first line of the room panel.
            /// </summary>
            public string name;
            /// <summary>
            /// Six destination room numbers in the order north, south, east, west, up, down, where
            /// 0 means no exit. Cutting the trees, shooting the hatch and pushing the wall write
            /// new destinations into this array during play.
            /// </summary>
            public int[] exit;

            /// <summary>
            /// The arguments follow the same north-to-down order as the exit indices and as
            /// exit_names in show_room.
            /// </summary>
            public place(string theName, int north, int south, int east, int west, int up, int down)
            {
                exit = new int[6];
                name = theName;
                exit[0] = north;
                exit[1] = south;
                exit[2] = east;
                exit[3] = west;
                exit[4] = up;
                exit[5] = down;
            }
        }

        /// <summary>
        /// An object in the game and the room it is in (18 means the player carries it)
        /// </summary>
        private struct adventure_object
        {
            /// <summary>
            /// Label shown in the room and inventory listings. Several objects are alternate states
            /// of one thing, and the three "Which you're wearing" entries just after the leaves,
            /// helmet and belt are markers that show the item before them is worn.
            /// </summary>
            public string name;
            /// <summary>
            /// Room number holding the object, with 0 meaning out of play and 18 meaning carried.
            /// </summary>
            public int room;

            public adventure_object(string theName, int startingRoom)
            {
                name = theName;
                room = startingRoom;
            }
        }

        /// <summary>
        /// Constructor that initializes the display data for this control
        /// </summary>
        public MainUserControl()
        {
            // InitializeComponent must run first so that textBoxCommand exists for the calls
            // below.
            this.InitializeComponent();
            // The tables must be built before show_room reads them.
            this.initialize_game();
            this.show_room();
            // This is an assignment made after show_room, so it replaces the log rather than
            // appending to it. In room 1, show_room adds nothing to the log anyway.
            szActionDescription = "Welcome to Cape Canaveral!  Now get lost.\n";

            // Puts keyboard focus in the command box so the player can type at once.
            this.textBoxCommand.Focus();
        }

        /// <summary>
        /// Overload we use to handle drawing, when needed
        /// </summary>
        /// <param name="drawingContext">The drawing context in effect at the time of this event</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // Everything the control shows apart from its XAML children is painted here. The key
            // handler and LoadGame trigger a repaint with InvalidateVisual after they change the
            // text.
            this.DrawContents(drawingContext);
        }

        /// <summary>
        /// Trims/removes the beginning of the Action Description text box so that it only contains at most 2048 characters of text
        /// </summary>
        private void trim_action_text()
        {
          // Drops whole lines from the front until the log is at most 2048 characters. For
          // example, a 2100-character log whose first line is 60 characters plus its newline loses
          // 61 characters and ends at 2039.
          while (this.szActionDescription.Length > 2048)
          {
            int nIndexOfEOL = this.szActionDescription.IndexOf('\n');
 
            // A log over the limit with no newline left cannot be cut on a line boundary, so it is
            // kept as it is, which also ends the loop.
            if (nIndexOfEOL == -1)
              return;

            this.szActionDescription = this.szActionDescription.Substring(nIndexOfEOL + 1);
          }
        }

        /// <summary>
        /// Initialize all local substructures (constructor assured it's already initialized)
        /// </summary>
        private void initialize_game()
        {
            // Rooms and their exits, given as room numbers. For example, room 6, the planet
            // surface, leads north to 8, south to 16 and east to 7. Room 1 has no exits, so
            // leaving it depends on the gate object, and room 3 leads only west, to 4.
            this.p = new place[18]{
            new place ("",0,0,0,0,0,0), // index starts at 1
            new place("You're outside Cape Canaveral",0,0,0,0,0,0),
            new place("You are in Cape Canaveral",0,1,0,0,0,0),
            new place("You are in the space ship's control room",0,0,0,4,0,0),
            new place("You are in the equipment room",0,0,3,0,0,0),
            new place("You are in an auxiliary store room",0,0,0,0,4,0),
            new place("You're on the surface of the planet",8,16,7,0,0,0),
            new place("You are in a big field",0,0,0,6,0,0),
            new place("You are at the forest's edge",0,6,0,0,0,0),
            new place("You're by the edge of a ravine",0,8,0,0,0,0),
            new place("You're on the east edge of the ravine",17,0,0,0,0,0),
            new place("You are in a cave with a loose dirt roof",0,0,0,0,10,12),
            new place("You are in a cave",0,0,13,0,11,0),
            new place("You are in a cave",0,0,0,12,14,0),
            new place("You are in the back of a cave",0,0,0,0,0,13),
            new place("You are in a perfectly spherical room",0,0,0,14,0,0),
            new place("You are in a big field",6,0,0,0,0,0),
            new place("You are in a barren wasteland",0,10,0,0,0,0)};
            // Objects with their starting rooms; those starting at 0 enter play only when a verb
            // gives them a room. Pairs such as 19 and 14 (large and small canister), 17 and 18
            // (cylinder), 21 and 39 (pistol) and 24 and 38 (handle) are one item in two states,
            // and verbs swap them by zeroing one and placing the other.
            this.ob = new adventure_object[40]{
            new adventure_object ("", 0), // index starts at 1
            new adventure_object("Security guard",1),
            new adventure_object("Unguarded gate",0),
            new adventure_object("Space ship",2),
            new adventure_object("Scientist",2),
            new adventure_object("Viewscreen",3),
            new adventure_object("Blue button",3),
            new adventure_object("White button",3),
            new adventure_object("Green plant leaves",0),
            new adventure_object("Which you're wearing",0),
            new adventure_object("Helmet",4),
            new adventure_object("Which you're wearing",0),
            new adventure_object("Large belt",4),
            new adventure_object("Which you're wearing",0),
            new adventure_object("Small canister",0),
            new adventure_object("Sealed hatch",4),
            new adventure_object("Shovel",6),
            new adventure_object("Small black cylinder",0),
            new adventure_object("Activated black cylinder",0),
            new adventure_object("Large canister",5),
            new adventure_object("Green plants",2),
            new adventure_object("Maser pistol",4),
            new adventure_object("Impenetrable trees",8),
            new adventure_object("Forest of stumps",0),
            new adventure_object("Handle with gas nozzle",0),
            new adventure_object("Piece of slate",0),
            new adventure_object("Ravine",9),
            new adventure_object("Fat steel post",10),
            new adventure_object("Fat open-end steel stump",0),
            new adventure_object("Key",0),
            new adventure_object("Lead wall with peephole notch",14),
            new adventure_object("Unlocked lead wall",0),
            new adventure_object("Six-section lead plate",0),
            new adventure_object("Lead box",0),
            new adventure_object("Lead box containing center of the universe",0),
            new adventure_object("Center of the universe",15),
            new adventure_object("Can opener",0),
            new adventure_object("Radium power source",0),
            new adventure_object("Handle with lit nozzle",0),
            new adventure_object("Closed up discharged pistol",0)};
            // Start in room 1 with the ship on Earth, nothing hooked and no countdown. Both tables
            // are built as new arrays, so any exits opened in an earlier game are reset as well.
            this.cp = 1;
            this.viewscreenState = ViewscreenState.Earth;
            this.canisterHooked = false;
            this.turnsRemaining = 0;
        }

        /// <summary>
        /// Determines what is in the current room and builds the description from that information
        /// </summary>
        private void show_room()
        {
            // Rooms 11 to 15 are dark unless the radium power source, object 37, is carried or
            // lying in the current room. In the dark no objects, exits or viewscreen text are
            // listed, but the survival checks further down still run.
            if (this.cp > 10 && this.cp < 16 && this.ob[37].room != 18 && this.ob[37].room != this.cp)
            {
              this.szRoomDescription = "It's too dark to see!";
            }
            else
            {
              string[] exit_names = {"North","South","East","West","Up","Down"};
              int i;
              bool b_wrote_any;

              // The room name opens the panel, and visible objects follow in object-table order.
              this.szRoomDescription = this.p[this.cp].name+".";
              b_wrote_any = false;
              int nCharInLine = 0;
              for (i = 1; i < this.ob.Length; i++)
              {
                  if (this.ob[i].room == this.cp)
                  {
                      if (!b_wrote_any)
                      {
                          this.szRoomDescription += "  Visible items:\n\n";
                          b_wrote_any = true;
                      }
                      // Wraps lines at about 77 characters. Each entry adds its name length plus 3
                      // for the ".  " separator, and a name that would push the count past 77
                      // starts a new line. For example, after 70 characters a 10-character name
                      // moves to the next line.
                      if (ob[i].name.Length + nCharInLine > 77)
                      {
                        this.szRoomDescription += "\n";
                        nCharInLine = 0;
                      }
                      this.szRoomDescription += this.ob[i].name+".  ";
                      nCharInLine += ob[i].name.Length + 3;
                  }
              } 
              // The flag is reused so the exits heading is written only once, just before the
              // first exit that exists.
              b_wrote_any = false;
              // Exit indices 0 to 5 line up with exit_names, so the names must stay in the same
              // order as the place constructor's arguments.
              for (i = 0; i <= 5; i++)
              {
                  if (this.p[this.cp].exit[i] != 0)
                  {
                      if(!b_wrote_any)
                      {
                          this.szRoomDescription += "\n\nObvious exits:";
                          b_wrote_any = true;
                      }
                      this.szRoomDescription += " "+exit_names[i];
                  }
              }

              // The viewscreen sentence appears only in the room where object 5 lies, which is the
              // control room, room 3.
              if (this.ob[5].room == this.cp)
              {
                this.szRoomDescription += "\nThe viewscreen displays ";
                switch (this.viewscreenState)
                {
                  case ViewscreenState.Earth:
                    this.szRoomDescription += "the landing site on Earth.";
                    break;
                  case ViewscreenState.MilkyWay:
                    this.szRoomDescription += "the Milky Way galaxy.";
                    break;
                  case ViewscreenState.RepellingUniverse:
                    this.szRoomDescription += "the planets and stars repelling each other.";
                    break;
                  case ViewscreenState.AntiGravOrbit:
                    this.szRoomDescription += "a weak anti-gravitational orbit about a planet.";
                    break;
                }
              }
            }

            // Rooms 6 and above are away from Cape Canaveral and the ship. Because do_command
            // calls show_room after every verb, these checks run after each command, even one that
            // did nothing.
            if (this.cp > 5) 
            {
                // With the leaves not worn (marker 9 out of play), the helmet's air fails and the
                // helmet counts as taken off, so the next check treats the player as bare-headed.
                if (this.ob[9].room == 0)
                {
                   this.szActionDescription += "Your helmet runs out of air quickly.  You pull it off and\n";
                   this.ob[11].room = 0;
                }

                // Not wearing the helmet (marker 11 out of play) out here is fatal.
                if (this.ob[11].room == 0)
                {
                    this.szActionDescription += "The air is not breatheable.  You die of suffocation.\n";
                    this.adventure_over();
                } 

                // Only the caves, rooms 12 to 15, are safe without the hook. Anywhere else out
                // here, the reversed gravity kills unless canisterHooked is set.
                if (this.cp < 12 || this.cp > 15)
                {
                    if (!this.canisterHooked)
                    {
                       this.szActionDescription += "The force of gravity is reversed in this universe.\nYou fall off into space and die there.\n";
                       this.adventure_over();
                    }
                } 
            }
        }

        /// <summary>
        /// Draws the current room and action description information
        /// </summary>
        /// <param name="dc">The current drawing context</param>
        private void DrawContents(DrawingContext dc)
        {
          // The command box's top-left corner, in this control's coordinates, anchors both the
          // log, drawn above the box, and the prompt, drawn beside it.
          Point ptInputBox = this.textBoxCommand.TranslatePoint(new Point(0, 0), this);
          FormattedText ft = new FormattedText(this.szActionDescription, System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);

          // The log is placed so that its last line ends 5 units above the command box. As the log
          // grows, older lines move upward toward the top of the control.
          dc.DrawText(ft, new Point(5, ptInputBox.Y - ft.Height - 5));

          SolidColorBrush brushOffWhite = new SolidColorBrush(Colors.White);
          ft = new FormattedText(this.szRoomDescription, System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);
          // The room panel is painted after the log, so this white band, as tall as the room text
          // plus 12, covers any log lines that reach the top.
          dc.DrawRectangle(brushOffWhite, null, new Rect(0, 0, 2000, ft.Height + 12));

          dc.DrawText(ft, new Point(5, 5));
          // A one-unit rule just below the room text separates the panel from the log.
          dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, ft.Height + 10), new Point(2000, ft.Height + 10));

          // The prompt is drawn only while the command box is visible, so it disappears once
          // adventure_over hides the box.
          if (this.textBoxCommand.Visibility == Visibility.Visible)
          {
            ft = new FormattedText("  ------> What now? ", System.Globalization.CultureInfo.CurrentCulture,
              FlowDirection.LeftToRight, new Typeface("Verdana"), 12, System.Windows.Media.Brushes.Black);

            dc.DrawText(ft, new Point(5, ptInputBox.Y + 4 ));
          }
        }

        /// <summary>
        /// The user pressed a key
        /// </summary>
        /// <param name="sender"> The user interface element that is handling KeyDown</param>
        /// <param name="e">Information about the parameters of the event</param>
        private void textBoxCommand_KeyDown(object sender, KeyEventArgs e)
        {
          // Only Return submits a command; other keys edit the text box normally.
          if (e.Key == System.Windows.Input.Key.Return)
          {
            string szCommand = this.textBoxCommand.Text;
            int nVerb;
            NounType eNoun;

            // A command that fails to parse, or that ends the game by running out the countdown,
            // is not executed. Its echo and any error message are already in the log by then.
            if (this.input_command(szCommand, out nVerb, out eNoun))
            {
              this.do_command(nVerb, eNoun);
            }

            // Clearing, trimming and repainting happen whether or not the command was valid.
            this.textBoxCommand.Text = String.Empty;
            this.trim_action_text();
            this.InvalidateVisual();
          }
        }

        /// <summary>
        /// Look up the command by name, and fire the appropriate "do" function
        /// </summary>
        /// <param name="szCommand">The string to parse for a command</param>
        /// <param name="verb">Returns the index into the command array for the parsed command</param>
        /// <param name="noun">Returns a noun enum type describing the requested noun, if any</param>
        /// <returns>Indication of whether or not a command was successfully parsed</returns>
        private bool input_command(string szCommand, out int verb, out NounType noun)
        {             
            // Verb words of at most four characters. A word's index is the verb number that
            // do_command switches on, and synonyms share a handler there; for example, L, LOOK and
            // EXAM are 8, 9 and 10. Entry 0 is empty and is never matched, because the search
            // starts at 1.
            string[] command = {"","N","S","E","W","U","D","GO","L","LOOK",
                   "EXAM",".","GET","TAKE","PUT","DROP","I","INVE","QUIT","HELP",
                   "SAVE","LOAD","SAY","YELL","PRES","PUSH","OPEN","CUT","FIRE",
                   "SHOO","WEAR","REMO","HOOK","BEAM","DIG","JUMP","LIGH","SWIT",
                   "FOLD","P"};
            // Noun words in NounType order. Adding or moving an entry here needs the same change
            // in NounType, or words map to the wrong noun code.
            string[] object1 = {"","GUAR","GATE","SPAC","SHIP","SCIE","VIEW","BLUE","WHIT",
        	      "BUTT","PLAN","LEAV","HELM","BELT","CANI","HATC","SHOV","CYLI",
                    "PIST","TREE","STUM","HAND","NOZZ","SLAT","RAVI","POST","KEY",
                    "WALL","PLAT","BOX","CAN","OPEN","CENT","UNIV","NORT","SOUT",
                    "EAST","WEST","UP","DOWN","QMY$","RADI","POWE"};

            // The outputs are set first so that every early return leaves them defined.
            noun = NounType.none;
            verb = 0;
            this.verb_str = String.Empty;
            this.noun_str = String.Empty;

            // The command is echoed into the log before parsing, so even unknown commands appear
            // in the history.
            this.szActionDescription += "  ------> What now?  " + szCommand + "\n";

            int i;
            // Finds the end of the first word; i stops at the first space or at the end of the
            // string.
            for (i = 0; i < szCommand.Length && szCommand[i] != ' '; i++) // Go to the first space
            { }

            this.verb_str = szCommand.Substring(0, i);

            // A noun is looked for only when the verb word is shorter than 30 characters. A longer
            // first word leaves noun_str empty.
            if (i < 30)
            {
                int j;

                // Skips a run of spaces. Whatever follows, including later spaces and words,
                // becomes noun_str.
                for (j = i; j < szCommand.Length && szCommand[j] == ' '; j++) // Skip to the end or first non space
                { }

                if (j < szCommand.Length)
                {
                    // We found non-space chars between verb_str and noun_str                    
                    this.noun_str = szCommand.Substring(j);
                }
            }

            string szVerb = this.verb_str;
            // Matching uses at most four characters, uppercased, so "take", "TAKE" and "takeaway"
            // all become "TAKE" at index 13, while short entries such as "GO" or "N" must match
            // exactly.
            if (szVerb.Length > 4) // Max of the first 4 characters, truncated
                szVerb = szVerb.Substring(0, 4);

            szVerb = szVerb.ToUpper();

            // An empty command gives an empty verb, which no entry from index 1 on matches, so it
            // is reported as unknown.
            for (i = 1; i < command.Length && szVerb != command[i]; i++) // Do comparison, minus case
            { }

            if (i < command.Length)
            {
              verb = i;
            }
            else
            {
              this.szActionDescription += "I don't know how to \"" + this.verb_str +"\" something.\n";
              return false;
            }

            // A verb with no noun is accepted here; each handler decides whether it needs one.
            if (this.noun_str != String.Empty)
            {
                // Let's find the noun in the 2nd large array...
                string szNoun = this.noun_str;
                if (szNoun.Length > 4)
                {
                  szNoun = szNoun.Substring(0, 4);
                }

                szNoun = szNoun.ToUpper();

                NounType n;
                // Walks the NounType codes from the first real noun up to the sentinel, comparing
                // each with object1 at the same index. For example, "helmet" becomes "HELM" and
                // stops at code HELM.
                for (n = NounType.none + 1; n < NounType.last && szNoun != object1[(int)n]; n++) 
                { }

                if (n < NounType.last)
                {
                    noun = n;
                }
                else
                {
                    this.szActionDescription += "I don't know what \"" + this.noun_str + "\" is.\n";
                    return false;
                }
            }

            /* Check to see if the adventure is over */
            if (this.turnsRemaining > 0)
            {
                // The countdown ticks only for commands that parsed, and it ticks before the
                // command runs. After taking the center it is 12: the next parsed command shows
                // 11, and the twelfth shows 0 and ends the game without running.
                this.turnsRemaining--;
                this.szActionDescription += "You have " + this.turnsRemaining + " seconds!\n";

                if (this.turnsRemaining == 0)
                {
                    this.szActionDescription += "C R U N C H ! ! !  The universe has closed in on you!\n";
                    this.adventure_over();
                    // Returning false keeps this final command from running, so do_command and its
                    // show_room are skipped.
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Dispatch a command to the appropriate "do_command"
        /// </summary>
        /// <param name="verb">The index into the verb array for the given command</param>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void do_command(int verb, NounType noun)
        {
            // Verb numbers are indices into the command array. Directions 1 to 6 become exit
            // indices 0 to 5 by subtracting 1, so "E", verb 3, moves through exit 2.
            switch (verb) 
            {
                case 1: case 2: case 3: case 4:
                case 5: case 6: 
                    this.move_dir(verb-1);
                    break;
                case 7:
                    this.verb_go(noun);       
                    break;
                case 8: case 9: case 10:
                    this.verb_look(noun);
                    break;
                case 11: case 12: case 13:
                    this.verb_take(noun); 
                    break;
                case 14: case 15:
                    this.verb_drop(noun);
                    break;
                case 16: case 17:
                    this.verb_inventory();
                    break;
                case 18:
                    // QUIT ends the game at once.
                    this.szActionDescription += "Coward!\n";
                    this.adventure_over();   
                    break;
                case 19:
                    this.verb_help();
                    break;
                case 20:
                    this.verb_save();
                    break;
                case 21:
                    this.verb_load();
                    break;
                case 22:
                    this.verb_say(noun);
                    break;
                case 23:
                    this.verb_yell(noun);
                    break;
                case 24: case 25:
                    this.verb_press(noun);
                    break;
                case 26:
                    this.verb_open(noun); 
                    break;
                case 27:
                    this.verb_cut(noun);
                    break;
                case 28:
                    this.verb_fire(noun);
                    break;
                case 29:
                    this.verb_shoot(noun);
                    break;
                case 30: 
                    this.verb_wear(noun);
                    break;
                case 31:
                    this.verb_remove(noun);
                    break;
                case 32:
                    this.verb_hook(noun);
                    break;
                case 33:
                    this.verb_beam(noun);
                    break;
                case 34:
                    this.verb_dig(noun);
                    break;
                case 35:
                    this.verb_jump();
                    break;
                case 36:
                    this.verb_light(noun);
                    break;
                case 37:
                    this.verb_switch(); 
                    break;
                case 38:
                    this.verb_fold(noun);
                    break;
                case 39:
                    // P, verb 39, is handled as a drop, like PUT and DROP.
                    this.verb_drop(noun);
                    break;
            }

            // The room panel and survival checks run after every dispatched verb, so moving into a
            // deadly place kills on the same command.
            this.show_room();
        }

        /// <summary>
        /// Moves the player 
        /// </summary>
        /// <param name="direc">Index of the exit to take</param>
        private void move_dir(int direc) 
        {
            // An exit of 0 means there is no way in that direction.
            if (this.p[this.cp].exit[direc] == 0) // no exit this way 
            {
                // Walking into a wall in rooms 12 to 15 without the power source at hand is fatal;
                // anywhere else the move is just refused.
                if (this.cp > 11 && this.cp < 16 && this.ob[37].room != 18 && this.ob[37].room != this.cp) // pitch dark 
                {
                    this.szActionDescription += "You fell and broke every bone in your body.\n";
                    this.adventure_over();
                }
                else
                    this.szActionDescription += "There is no way to go that direction.\n";
 
                return;
            }

            // Moves by following the room number stored in the exit, and show_room then describes
            // the new room.
            this.cp = this.p[this.cp].exit[direc];
            this.szActionDescription += "Ok\n";
        }

        /// <summary>
        /// Prints a default phrase that goes [verb] what?
        /// </summary>
        private void verb_what()
        {
            // Uses the verb as the player typed it, so "get" with no noun gives "get what?".
            this.szActionDescription += this.verb_str + " what?\n";
        }

        /// <summary>
        /// Maps a noun enum type, to the appropriate object index
        /// </summary>
        /// <param name="noun">The noun's type to translate to an object index</param>
        /// <param name="room">The room in which the object is looked for</param>
        /// <returns>The object index associated with the given noun</returns>
        private int MapNounToObject(NounType noun, int room)
        {
          // A noun for a two-state item resolves to whichever state is in the given room, so
          // verb_take passes the current room and verb_drop passes 18 for the inventory. Nouns
          // with no object, such as BUTT or the directions, return 0; object 0 stays in room 0, so
          // callers comparing its room with the current room or with 18 find no match.
          switch (noun)
          {
            case NounType.GUAR:
              return 1;
            case NounType.GATE:
              return 2;
            case NounType.SPAC: case NounType.SHIP:
              return 3;
            case NounType.SCIE:
              return 4;
            case NounType.VIEW:
              return 5;
            case NounType.BLUE:
              return 6;
            case NounType.WHIT:
              return 7;
            case NounType.PLAN:
              {
                // PLAN means the leaves if they are in the given room, otherwise the plants; LEAV
                // always means the leaves.
                if (this.ob[8].room == room) // special case to handle leaves and plants
                  return 8;
                else
                  return 20;
              }
            case NounType.LEAV:
              return 8;
            case NounType.HELM:
              return 10;
            case NounType.BELT:
              return 12;
            case NounType.CANI:
              {
                // The small canister is chosen when it is in the given room; otherwise the large
                // one is returned, whether or not it is there.
                if (this.ob[14].room == room) // special case to handle small and large canister
                {
                  return 14;
                }
                else
                {
                  return 19;
                }
              }
            case NounType.HATC:
              return 15;
            case NounType.SHOV:
              return 16;
            case NounType.CYLI:
              {
                if (this.ob[17].room == room) // special case to handle small and activated cylinder
                {
                  return 17;
                }
                else
                {
                  return 18;
                }
              }
            case NounType.PIST:
              {
                // The charged pistol (21) if it is present, otherwise the discharged one (39).
                if (this.ob[21].room == room)
                {
                  return 21;
                }
                else
                {
                  return 39;
                }
              }
            case NounType.TREE:
              return 22;
            case NounType.STUM:
              {
                // The open stump (28) takes precedence over the forest of stumps (23).
                if (this.ob[28].room == room)
                {
                  return 28;
                }
                else
                {
                  return 23;
                }
              }
            case NounType.HAND: case NounType.NOZZ:
              {
                // Either word names the handle: the unlit handle (24) if it is present, otherwise
                // the lit one (38).
                if (this.ob[24].room == room)
                {
                  return 24;
                }
                else
                {
                  return 38;
                }
              }
            case NounType.SLAT:
              return 25;
            case NounType.RAVI:
              return 26;
            case NounType.POST:
              return 27;
            case NounType.KEY:
              return 29;
            case NounType.WALL:
              {
                // The locked wall (30) if it is present, otherwise the unlocked wall (31).
                if (this.ob[30].room == room)
                {
                  return 30;
                }
                else
                {
                  return 31;
                }
              }
            case NounType.PLAT:
              return 32;
            case NounType.BOX:
              {
                // The empty lead box (33) if it is present, otherwise the box holding the center
                // (34).
                if (this.ob[33].room == room)
                  return 33;
                else
                  return 34;
              }
            case NounType.CAN: case NounType.OPEN:
              return 36;
            case NounType.CENT: case NounType.UNIV:
              {
                // The box holding the center (34) is preferred when present, so "drop center"
                // while carrying the box drops the box.
                if (this.ob[34].room == room)
                  return 34;
                else
                  return 35;
              }
            case NounType.RADI: case NounType.POWE:
              return 37;
            default:
              // Unmapped nouns fall to object 0, which is never in any real room.
              return 0;
          }
        }

        /// <summary>
        /// Picks up the described object, if it exists, and adds it to the player's inventory
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_take(NounType noun)
        {
            int nObjectIndex;
            int number_carry = 0;

            // TAKE with no noun only asks "take what?".
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            // Scenery and people, meaning every noun before PLAN plus the trees, hatch, stumps,
            // ravine, post, wall and password, cannot be taken.
            if (noun < NounType.PLAN || noun == NounType.TREE || noun == NounType.HATC || noun == NounType.STUM || 
                noun == NounType.RAVI || noun == NounType.POST || noun == NounType.WALL || noun == NounType.QMY_dollar_sign)
            {
                this.szActionDescription += "It's beyond your power to do that.\n";
                return;
            }

            // NORT through UP get a puzzled reply; DOWN is handled separately below.
            if (noun >= NounType.NORT && noun <= NounType.UP)
            {
                this.szActionDescription += "I don't get it.\n";
                return;
            }

            if (noun == NounType.DOWN)
            {
                this.szActionDescription += "... and boogie!\n";
                return;
            }

            // Counts carried objects, skipping the worn markers 9, 11 and 13 so that a worn item
            // is not counted twice. With six items carried the count is 6 and a seventh can still
            // be taken; with seven it reaches 7 and taking is refused.
            for (int i = 1; i < this.ob.Length; i++)
            {
                if (this.ob[i].room == 18 && i != 9 && i != 11 && i != 13)
                {
                    number_carry++;
                }
            } 

            if (number_carry > 6)
            {
                this.szActionDescription += "You are currently holding too much. Try: TAKE INVENTORY\n";
                return;
            }

            // The object is looked up in the current room, so an item that is already carried
            // (room 18) fails the next check with "You don't see it here."
            nObjectIndex = this.MapNounToObject(noun, this.cp);
            
            if (this.ob[nObjectIndex].room != this.cp)
            {
                this.szActionDescription += "You don't see it here.\n";
                return;
            }

            // Taking the plants never moves them. Instead it puts the leaves, object 8, into the
            // inventory, and only while the leaves are still out of play.
            if (nObjectIndex == 20)
            {
                if (this.ob[8].room != 0)
                {
                    this.szActionDescription += "Already been done.\n";
                    return;
                }

                this.szActionDescription += "Ok\n";
                this.ob[8].room = 18; // Picked it up
                return;
            }

            // Taking the center requires the lead box to be carried; without it the player dies.
            // With it, the box and the center leave play, the combined box (34) is carried, and
            // the 12-command countdown starts.
            if (nObjectIndex == 35)
            {
                if (this.ob[33].room != 18) // doesn't have the lead box
                {
                    this.szActionDescription += "Congratulations, you have been sucked into the center of the universe.  Dummy!\n";
                    this.adventure_over();
                    return;
                }

                this.ob[33].room = 0;
                this.ob[35].room = 0;
                this.ob[34].room = 18;
                this.szActionDescription += "The planet begins to shake.  The whole universe is shaking!\nYou have only 12 seconds until it envelops you!\n";
                this.turnsRemaining = 12;
                return;
            }

            this.szActionDescription += "Ok\n";
            this.ob[nObjectIndex].room = 18;
        }

        /// <summary>
        /// Prints out the list of items in the player's inventory
        /// </summary>
        void verb_inventory() 
        {
            this.szActionDescription += "You are currently holding the following:\n";

            bool holding_anything = false;
            int nCharInLine = 0;
            // Worn markers are in room 18 too, so a worn item appears in the list twice: once as
            // itself and once as "Which you're wearing".
            for (int i = 0; i < this.ob.Length; i++)
            {
                if (this.ob[i].room == 18)  // carrying
                {
                    holding_anything = true;
                    // Uses the same 77-character wrapping as the room panel.
                    if (this.ob[i].name.Length + nCharInLine > 77) // format it a bit
                    {
                        this.szActionDescription += "\n";
                        nCharInLine = 0;
                    }
                    this.szActionDescription += this.ob[i].name + ".  ";
                    nCharInLine += this.ob[i].name.Length + 3;
                }
            }

            if (!holding_anything) 
              this.szActionDescription += "Nothing at all";

            this.szActionDescription += "\n";

            // The hook has no object entry, so it is reported from the flag.
            if (this.canisterHooked) 
              this.szActionDescription += "(The belt is hooked to the canister.)\n";
        }

        /// <summary>
        /// Places the described object in the current room, and removes it from the player's inventory
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_drop(NounType noun)
        {
            int nObjectIndex;

            // DROP with no noun only asks "drop what?".
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun >= NounType.NORT && noun <= NounType.UP)
            {
                this.szActionDescription += "I don't get it.\n";
                return;
            }

            if (noun == NounType.DOWN)
            {
                // verb_str is compared as a whole after uppercasing, so only the exact word PUT
                // gives this line; DROP, P or any other PUT-like word gets the other one.
                if (this.verb_str.ToUpper() == "PUT")
                {
                    this.szActionDescription += "You're ugly and your mother dresses you funny.\n";
                    return;
                }
                else
                {
                    this.szActionDescription += "You flatten yourself against the ground, then get back up, embarrassed.\n";
                    return;
                }
            }

            // Passing 18 looks the object up among the carried items.
            nObjectIndex = this.MapNounToObject(noun, 18);

            if (this.ob[nObjectIndex].room != 18)
            {
              this.szActionDescription += "You aren't holding it.\n";
              return;
            }

            this.szActionDescription += "Ok\n";
            // The object goes to the current room before the special cases below, so each of them
            // only adds side effects to an ordinary drop.
            this.ob[nObjectIndex].room = this.cp; // Placed it in current room

            // Dropping the leaves, helmet or belt also takes the item off by clearing its worn
            // marker; dropping the belt or either canister also undoes the hook.
            if (nObjectIndex == 8)
            {
                this.ob[9].room = 0; // No longer wearing the leaves
                return;
            }

            if (nObjectIndex == 10) // Helmet
            {
                this.ob[11].room = 0; // Take off helmet
                return;
            }

            if (nObjectIndex == 12)
            {
                this.ob[13].room = 0; // Take off belt
                this.canisterHooked = false;
                return;
            }

            if (nObjectIndex == 14 || nObjectIndex == 19) // canister
            {
                this.canisterHooked = false;
                return;
            }

            // The game is won by dropping the box holding the center in room 2, inside Cape
            // Canaveral.
            if (nObjectIndex == 34 && this.cp == 2) // center of the universe brought back
            {
                this.szActionDescription += "Congratulations!  You've just won the game, saved our universe, and have been\nrewarded with a lifetime subscription to a dull science magazine.\n";
                this.adventure_over();
            }
        }

        /// <summary>
        /// Examines the described object
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_look(NounType noun)
        {
            // Only the nouns listed here have descriptions; anything else, including no noun at
            // all, gets "You see nothing special." The room's contents are already shown by
            // show_room, which runs after every command.
            switch (noun)
            {
              case NounType.GUAR:
                if (this.ob[1].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                }
                else
                {
                    this.szActionDescription += "He barely seems to hear you!\n";
                }
                break;
              case NounType.SCIE:
                if (this.ob[4].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                }
                else
                {
                    // The scientist's speech gives the password that SAY or YELL use to board and
                    // leave the ship.
                    this.szActionDescription += "The scientist spills the beans:\n\"The universe is in trouble because of a second universe converging on it.\nIf they should collide, both universes would crunch in on themselves instantly.\nThe space ship you see before you was designed by me to take you into the next\nuniverse.  In order to save ours, you must destroy theirs by removing the center\nof the universe.  Bring it to me, and you will be richly rewarded.\nOh, by the way -- the password is 'QMY$'.\"\n";
                }
                break;
              case NounType.BELT:
                if (this.ob[12].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                    this.szActionDescription += "It has a single 360-degree hook on one side.\n";
                }
                break;
              case NounType.CANI:
                // The small canister is checked first, since it is the one that exists after the
                // large canister is opened.
                if (this.ob[14].room == 18)
                {
                  this.szActionDescription += "It seems to repel gravity more weakly than before.\n";
                }
                else if (this.ob[19].room != 18)
                {
                  this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                  this.szActionDescription += "It seems to float against what little gravity that space and the space ship\nproduce.\n";
                }
                break;
              case NounType.CYLI:
                // Looking at the plain cylinder is harmless; looking into the activated one (18)
                // is fatal.
                if (this.ob[17].room == 18)
                {
                  this.szActionDescription += "It has a switch on one side.\n";
                }
                else if (this.ob[18].room != 18)
                {
                  this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                    this.szActionDescription += "As you look directly into the top of the thing, you suddenly realize that there\nmust be *something* sticking out of it as it cuts your head in half!\nYou needed a lobotomy, anyway!\n";
                    this.adventure_over();
                }
                break;
              case NounType.STUM:
                // The open stump is described first. The forest of stumps can hand over the
                // handle, as the next comment explains.
                if (this.ob[28].room == this.cp)
                {
                    this.szActionDescription += "It seems to shaft into the ground, and then some.\n";
                    break;
                }

                if (this.ob[23].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    break;
                }

                // Looking at the stumps hands over the nozzle handle the first time only, while
                // neither the handle (24) nor the lit handle (38) is in play (0).
                if (this.ob[24].room == 0 && this.ob[38].room == 0)
                {
                    this.szActionDescription += "Something jumps into your hands.\n";
                    this.ob[24].room = 18;
                    break;
                }

                this.szActionDescription += "You see nothing special.\n";
                break;
              case NounType.SLAT:
                // The slate's sparks hint at using it to light the nozzle handle.
                if (this.ob[25].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                    this.szActionDescription += "CRASH!  It made sparks!  How about that, it's more than just slate after all!\n";
                }
                break;
              default:
                this.szActionDescription += "You see nothing special.\n";
                break;
            }
        }

        /// <summary>
        /// Opens/interacts with the described object
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_open(NounType noun)
        {
            // OPEN with no noun only asks "open what?".
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun == NounType.CANI)
            {
                // The small canister still being out of play shows that the large one has not been
                // opened yet.
                if (this.ob[14].room != 0)
                {
                    this.szActionDescription += "Already been done.\n";
                    return;
                }

                if (this.ob[19].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                    return;
                }

                // The dialog asks what to use before the can opener is checked, so the right
                // answer without the opener still ends in "You aren't holding it."
                WithWhatPrompt wwp = new WithWhatPrompt();
                wwp.ShowDialog();

                // The accepted answers are "CAN" in any case, checked as a whole word because it
                // has only three letters, or anything starting with "OPEN", matching the two nouns
                // that name the can opener.
                if (wwp.Response.ToUpper() != "CAN")
                {
                    if (wwp.Response.Length < 4 || wwp.Response.Substring(0, 4).ToUpper() != "OPEN")
                    {
                        this.szActionDescription += "Sorry, but no go Joe.\n";
                        return;
                    }
                }

                if (this.ob[36].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                    return;
                }

                this.szActionDescription += "The hull of the canister flies off, revealing a smaller one inside it.\nIt seems to have a weaker force.\n";
                // The large canister is swapped for the small one, which stays in the inventory.
                this.ob[14].room = 18;
                this.ob[19].room = 0;
                return;
            }
            if (noun == NounType.PIST)
            {
                // Opening the charged maser is fatal. Only the discharged pistol yields the power
                // source, and only while the source is still out of play.
                if (this.ob[21].room == 18)
                {
                    this.szActionDescription += "You open the maser, and it explodes in your face.\n";
                    this.adventure_over();
                }
                else if (this.ob[39].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                }
                else if (this.ob[37].room != 0)
                {
                    this.szActionDescription += "It's empty.\n";
                }
                else
                {
                    this.szActionDescription += "It contains a used but still active power source.\n";
                    this.ob[37].room = 18;
                }
                return;
            }
            if (noun == NounType.WALL)
            {
                // Unlocking needs the locked wall in this room and the key carried. It swaps the
                // locked wall for the unlocked one in place.
                if (this.ob[31].room == this.cp)
                {
                    this.szActionDescription += "Already done.\n";
                    return;
                }

                if (this.ob[30].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    return;
                }

                if (this.ob[29].room != 18)
                {
                    this.szActionDescription += "With what?  Your big toe?!?\n";
                    return;
                }

                this.szActionDescription += "Ok, it's open but still there.\n";
                this.ob[31].room = this.cp;
                this.ob[30].room = 0;
                return;
            }

            // Any other noun cannot be opened.
            this.szActionDescription += "It can't be opened.\n";
        }

        /// <summary>
        /// Digs in the current room (if prerequisites are met)
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_dig(NounType noun)
        {
            // Every dig needs the shovel to be carried.
            if (this.ob[16].room != 18)
            {
                this.szActionDescription += "You have nothing to dig with.\n";
                return;
            }

            // DIG UP finds only the key, in room 11 under the loose dirt roof. The key is left
            // lying in that room, not put in the player's hands.
            if (noun == NounType.UP)
            {
                if (this.cp != 11 || this.ob[29].room != 0)
                {
                    this.szActionDescription += "You found nothing special.\n";
                    return;
                }

                this.szActionDescription += "You found something.\n";
                this.ob[29].room = this.cp;
                return;
            }

            // Other digs ignore the noun and depend only on the room: the can opener in room 16,
            // the small cylinder in room 7 while neither cylinder state is in play, and the slate
            // in room 17. Each is found only while it is still out of play, and goes straight into
            // the inventory.
            if (this.cp == 16 && this.ob[36].room == 0)
              { 
                this.szActionDescription += "You found something.  It falls into your hands.\n";
                this.ob[36].room = 18;
              }
            else if (this.cp == 7 && this.ob[17].room == 0 && this.ob[18].room == 0)
            {
              this.szActionDescription += "You found something.  It falls into your hands.\n";
              this.ob[17].room = 18;
            }
            else if (this.cp == 17 && this.ob[25].room == 0)
            {
              this.szActionDescription += "You found something.  It falls into your hands.\n";
              this.ob[25].room = 18; 
            }
            else
              this.szActionDescription += "You found nothing special.\n";
        }

        /// <summary>
        /// Pushes the described object if applicable
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_press(NounType noun)
        {
            // PRESS with no noun only asks "press what?".
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun == NounType.BUTT)
            {
                this.szActionDescription += "Specify the color.\n";
                return;
            }

            if (noun == NounType.BLUE)
            { 
                if (this.ob[6].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    return;
                }

                // Crossing universes is fatal from Earth or from the anti-grav orbit; it works
                // only from MilkyWay or RepellingUniverse.
                if (this.viewscreenState == ViewscreenState.Earth || this.viewscreenState == ViewscreenState.AntiGravOrbit)
                {
                    this.szActionDescription += "The space ship destroys the planet below!\nThe planet's remains fly out in all directions, bashing your ship into scrap.\nYou die inside it.\n";
                    this.adventure_over();
                    return;
                }

                this.szActionDescription += "The stars become smeared as you crash through the light barrier and the edge of\nthe universe.  You travel in complete darkness for a while,\n";

                // Leaving the Milky Way fails once the center (35) has left room 15, so the trip
                // out has to happen before the center is taken. The trip back starts from
                // RepellingUniverse and skips this check.
                if (this.viewscreenState == ViewscreenState.MilkyWay && this.ob[35].room != 15)
                {
                    this.szActionDescription += "then realize, to your horror, that the universe you were headed toward no\nlonger exists!\n";
                    this.adventure_over();
                    return;
                }
                else
                {
                    this.szActionDescription += "then re-enter an entirely different universe.\n";
                }

                // Each crossing flips between MilkyWay and RepellingUniverse.
                if (this.viewscreenState == ViewscreenState.MilkyWay)
                    this.viewscreenState = ViewscreenState.RepellingUniverse;
                else
                    this.viewscreenState = ViewscreenState.MilkyWay;
                
                // Arriving clears the countdown, so crossing back after taking the center ends the
                // 12-command limit.
                this.turnsRemaining = 0;
                return;
            }

            if (noun == NounType.WHIT)
            {
                if (this.ob[7].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    return;
                }

                this.szActionDescription += "You hear the rumble of thrust for a while, then it stops.\n";

                // The white button moves the ship within the current universe, toggling between
                // its two views.
                switch (this.viewscreenState)
                {
                  case ViewscreenState.Earth:
                    this.viewscreenState = ViewscreenState.MilkyWay;
                    break;
                  case ViewscreenState.MilkyWay:
                    this.viewscreenState = ViewscreenState.Earth;
                    break;
                  case ViewscreenState.RepellingUniverse:
                    this.viewscreenState = ViewscreenState.AntiGravOrbit;
                    break;
                  case ViewscreenState.AntiGravOrbit:
                    this.viewscreenState = ViewscreenState.RepellingUniverse;
                    break;
                }
                return;
            }

            // Of the remaining nouns, only the wall does anything here.
            if (noun != NounType.WALL)
            {
              this.szActionDescription += "Nothing happens.\n";
              return;
            }

            // A locked wall cannot be pushed over.
            if (this.ob[30].room == this.cp)
            {
                this.szActionDescription += "It refuses to budge.\n";
                return;
            }

            if (this.ob[31].room != this.cp)
            {
                this.szActionDescription += "You don't see it here.\n";
                return;
            }

            // Pushing the unlocked wall over turns it into the lead plate and opens an east exit
            // to room 15, the spherical room. The wall starts in room 14, which is the exit that
            // the save file stores.
            this.szActionDescription += "The wall falls over quite easily.\n";
            this.ob[31].room = 0;
            this.ob[32].room = this.cp;
            this.p[this.cp].exit[2] = 15;
        }

        /// <summary>
        /// Puts on the described object, if it's within the room and the player
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_wear(NounType noun)
        {
            // WEAR with no noun only asks "wear what?".
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            // Wearing requires the item to be carried. It sets the worn marker to 18 and leaves
            // the item itself in the inventory; the pairs are leaves 8 and 9, helmet 10 and 11,
            // and belt 12 and 13.
            if (noun == NounType.PLAN || noun == NounType.LEAV)
            {
                if (this.ob[9].room == 18)
                {
                  this.szActionDescription += "You already are.\n";
                }
                else if (this.ob[8].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                    this.szActionDescription += "Ok\n";
                    this.ob[9].room = 18;
                }
                return;
            }

            if (noun == NounType.HELM)
            {
                if (this.ob[11].room == 18)
                {
                    this.szActionDescription += "You already are.\n";
                }
                else if (this.ob[10].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                    this.szActionDescription += "Ok\n";
                    this.ob[11].room = 18;
                }
                return;
            }

            if (noun == NounType.BELT)
            {
                if (this.ob[13].room == 18)
                {
                    this.szActionDescription += "You already are.\n";
                }
                else if (this.ob[12].room != 18)
                {
                    this.szActionDescription += "You aren't holding it.\n";
                }
                else
                {
                    this.szActionDescription += "Ok\n";
                    this.ob[13].room = 18;
                }
                return;
            }

            // Any other noun cannot be worn.
            this.szActionDescription += "No, I don't think it would be becoming.\n";
        }

        /// <summary>
        /// Attempts to cut the specified object in the current room
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_cut(NounType noun)
        {
            // CUT with no noun only asks "cut what?".
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun == NounType.TREE)
            {
                if (this.ob[22].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    return;
                }

                // The answer's first four letters must be CYLI. This is checked before whether the
                // cylinder is the activated one, which gets its own message.
                WithWhatPrompt wwp = new WithWhatPrompt();
                wwp.ShowDialog();

                if (wwp.Response.Length < 4 || wwp.Response.Substring(0, 4).ToUpper() != "CYLI")
                {
                    this.szActionDescription += "Sorry, but that just won't cut it.\n";
                    return;
                }

                if (this.ob[18].room != 18)
                {
                    this.szActionDescription += "You don't have the right kind.\n";
                    return;
                }

                // The trees are replaced by stumps, and the current room gets a north exit to room
                // 9, the ravine's edge. The trees start in room 8, which is the exit the save file
                // keeps.
                this.szActionDescription += "The tree trunks fall away into space as you cut them.\n";
                this.ob[23].room = this.cp;
                this.ob[22].room = 0;
                this.p[this.cp].exit[0] = 9;
            }
            else if (noun == NounType.POST)
            {
                if (this.ob[27].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    return;
                }

                // Cutting the post needs an answer starting with HAND or NOZZ and the lit handle
                // carried. The post then becomes the open stump that GO STUMP enters.
                WithWhatPrompt wwp = new WithWhatPrompt();
                wwp.ShowDialog();
                if (wwp.Response.Length < 4 || (wwp.Response.Substring(0, 4).ToUpper() != "HAND" && wwp.Response.Substring(0, 4).ToUpper() != "NOZZ"))
                {
                    this.szActionDescription += "Sorry, but that just won't cut it.\n";
                    return;
                }

                // Carrying the unlit handle is rejected before the lit one is looked for.
                if (this.ob[24].room == 18)
                {
                    this.szActionDescription += "Sorry, but that won't work.\n";
                    return;
                }

                if (this.ob[38].room != 18)
                {
                    this.szActionDescription += "You're not carrying it.\n";
                    return;
                }

                this.szActionDescription += "You cut it in half laterally, and the top half flies off into space.\nBy the way, it seems hollow.\n";
                this.ob[28].room = this.cp;
                this.ob[27].room = 0;
            }
            else
                this.szActionDescription += "You can't do that.\n";
        }

        /// <summary>
        /// Attempts to move the player toward the described object, if they meet the requirements of location
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_go(NounType noun) 
        {
            switch (noun)
            {
              // GO with no noun asks where to go.
              case NounType.none:
                this.szActionDescription += "Go where?\n";
                break;

              case NounType.GATE:
                // The gate exists only after YELL has sent the guard away. Going through it moves
                // the player to room 2 without printing "Ok".
                if (this.ob[2].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    break;
                }
                this.cp = 2;
                break;

              case NounType.STUM:
                // Only the open stump (28), made by cutting the post, leads down into room 11; the
                // forest of stumps is refused.
                if (this.ob[23].room == this.cp)
                {
                    this.szActionDescription += "You can't enter a bunch of tree stumps -- you're too big!\n";
                    break;
                }

                if (this.ob[28].room != this.cp)
                {
                    this.szActionDescription += "You don't see it here.\n";
                    break;
                }
                this.cp = 11;
                break;

              case NounType.NORT: case NounType.SOUT: case NounType.EAST: case NounType.WEST: case NounType.UP: case NounType.DOWN:
                // NORT..DOWN follow each other in NounType, so the offset from NORT gives exit
                // indices 0..5 (north, south, east, west, up, down).
                this.move_dir(noun - NounType.NORT);
                break;
              default:
                // Any other noun is not a place to go.
                this.szActionDescription += "There is no way to go that direction.\n";
                break;
            }
        }

        /// <summary>
        /// Attempts to fire the described object
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_fire(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun != NounType.PIST)
            {
                this.szActionDescription += "You can't fire a " + this.noun_str + ".\n";
                return;
            }

            // FIRE only points the player to SHOOT, even for the pistol.
            this.szActionDescription += "Try: Shoot something.\n";
        }

        /// <summary>
        /// Attempts to shoot the maser at the described object
        /// </summary>
        /// <param name="noun">Descriptor of the noun used to "modify" the given verb</param>
        private void verb_shoot(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            // The discharged pistol is checked first, so once the maser has been fired, further
            // shots do nothing.
            if (this.ob[39].room == 18)
            {
                this.szActionDescription += "Your maser is useless.\n";
                return;
            }

            if (this.ob[21].room != 18)
            {
                this.szActionDescription += "You have nothing to fire.\n";
                return;
            }

            // Any target other than the hatch still spends the charge by swapping the charged
            // pistol (21) for the discharged one (39). Naming the hatch when it is not here spends
            // nothing.
            if (noun != NounType.HATC)
            {
                this.szActionDescription += "The power source discharges considerably as the maser beam\nflashes harmlessly through the air.\n";
                this.ob[39].room = 18;
                this.ob[21].room = 0;
                return;
            }

            if (this.ob[15].room != this.cp)
            {
                this.szActionDescription += "You don't see it here.\n";
                return;
            }

            // Burning the hatch off removes it and opens a down exit from the current room to room
            // 5, the store room. The hatch starts in room 4, whose down exit is what the save file
            // keeps.
            this.szActionDescription += "The power source discharges considerably as the maser beam\nsears the hatch off and disintegrates it.\n";
            this.ob[39].room = 18;
            this.ob[21].room = 0;
            this.ob[15].room = 0;
            this.p[this.cp].exit[5] = 5;
        }

        /// <summary>
        /// Shared password handler for SAY and YELL. Next to the ship (object 3 in the current
        /// room), it takes the player aboard into room 3. Inside room 3, it leaves the ship to room
        /// 2 while on Earth and is fatal anywhere else.
        /// </summary>
        private void say_QMY_dollar_sign()
        {
          if (this.ob[3].room == this.cp)
          {
            this.cp = 3;
            return;
          }

          if (this.cp != 3)
          {
            this.szActionDescription += "Nothing happens.\n";
            return;
          }

          if (this.viewscreenState == ViewscreenState.Earth)
          {
            this.cp = 2;
          }
          else
          {
            this.szActionDescription += "You are sucked out into the void of space where you die.\n";
            this.adventure_over();
          }
        }

        /// <summary>
        /// SAY echoes the noun text. Because input_command rejects unknown nouns, only recognized
        /// words can be said at all.
        /// </summary>
        private void verb_say(NounType noun)
        {
            this.szActionDescription += "Ok, \"" + this.noun_str + "\".\n";

            if (this.ob[1].room == this.cp)
            {
              this.szActionDescription += "He barely seems to notice!\n";
            }

            if (noun == NounType.QMY_dollar_sign)
            {
              this.say_QMY_dollar_sign();
            }
        }

        /// <summary>
        /// YELL works with or without a noun and echoes the noun text when there is one.
        /// </summary>
        private void verb_yell(NounType noun)
        {
            this.szActionDescription += "Ok";

            if (noun != NounType.none)
            {
              this.szActionDescription += ", \"" + this.noun_str + "\"!";
            }

            this.szActionDescription += "\n";

            // With the guard present, the guard leaves play and the gate appears in room 1. The
            // early return means a password yelled at the same time has no effect.
            if (this.ob[1].room == this.cp)
            {
              this.szActionDescription += "The guard misinterprets the direction of the sound, and runs off, leaving the\nentire complex unguarded.\n";
              this.ob[1].room = 0;
              this.ob[2].room = 1;
              return;
            }

            if (noun == NounType.QMY_dollar_sign)
            {
              this.say_QMY_dollar_sign();
            }
        }

        /// <summary>
        /// HOOK with no noun only asks "hook what?".
        /// </summary>
        private void verb_hook(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun != NounType.CANI)
            {
                this.szActionDescription += "Sorry, but your hooks need something to attach to.\n";
                return;
            }

            if (this.canisterHooked)
            {
                this.szActionDescription += "Already been done.\n";
                return;
            }

            // Either canister works, as long as it is carried.
            if (this.ob[19].room != 18 && this.ob[14].room != 18)
            {
              this.szActionDescription += "You aren't carrying it.\n";
              return;
            }

            // The belt must be worn (marker 13 in play), since the hook is on the belt.
            if (this.ob[13].room == 0)
            {
              this.szActionDescription += "Sorry, but something is missing.\n";
              return;
            }

            this.szActionDescription += "Ok\n";
            this.canisterHooked = true;
        }

        /// <summary>
        /// BEAM accepts only UP and DOWN as nouns.
        /// </summary>
        private void verb_beam(NounType noun)
        {
            if (noun == NounType.UP)
            {
                // Beaming up from the planet surface, room 6, is fatal.
                if (this.cp == 6)
                {
                    this.szActionDescription += "You are beamed to the inside of the planet!  You're dead.\n";
                    this.adventure_over();
                    return;
                }

                if (this.cp != 3)
                {
                    this.szActionDescription += "You're out of range.\n";
                    return;
                }

                // From the control room, beaming up works only while the viewscreen shows the
                // anti-grav orbit, and it lands the player on the planet surface, room 6.
                if (this.viewscreenState != ViewscreenState.AntiGravOrbit)
                {
                    this.szActionDescription += "You are beamed out into the void of space!\n";
                    this.adventure_over();
                    return;
                }

                this.szActionDescription += "You materialize on the surface of the planet.\n";
                this.cp = 6;
                return;
            }

            if (noun != NounType.DOWN)
            {
                this.szActionDescription += "Beam where?\n";
                return;
            }

            // Beaming down from the control room only gives a hint while on Earth, and is fatal
            // anywhere else.
            if (this.cp == 3)
            {
                if (this.viewscreenState == ViewscreenState.Earth)
                {
                    this.szActionDescription += "Try the password.\n";
                    return;
                }

                this.szActionDescription += "You are beamed out into the void of space!\n";
                this.adventure_over();
                return;
            }

            if (this.cp != 6)
            {
                this.szActionDescription += "You're out of range.\n";
                return;
            }

            // From the planet surface, beaming down returns the player to the control room.
            this.szActionDescription += "You materialize inside the space ship.\n";
            this.cp = 3;
        }

        /// <summary>
        /// FOLD with no noun only asks "fold what?".
        /// </summary>
        private void verb_fold(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }
            else if (noun != NounType.PLAT)
            {
                this.szActionDescription += "No sections on a " + this.noun_str + "!\n";
                return;
            }

            // The plate can be folded where it lies or while it is carried.
            if (this.ob[32].room != this.cp && this.ob[32].room != 18)
            {
                this.szActionDescription += "You don't see it here.\n";
                return;
            }

            this.szActionDescription += "Ok\n";
            // The lead box takes the plate's place, in the room or in the inventory.
            this.ob[33].room = this.ob[32].room;
            this.ob[32].room = 0;
        }

        /// <summary>
        /// LIGHT with no noun only asks "light what?".
        /// </summary>
        private void verb_light(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            if (noun != NounType.HAND && noun != NounType.NOZZ)
            {
                 this.szActionDescription += this.noun_str + " can't be lit.\n";
                 return;
            }

            if (this.ob[38].room == 18)
            {
                this.szActionDescription += "It already is.\n";
                return;
            }

            if (this.ob[24].room != 18)
            {
                this.szActionDescription += "You aren't holding it.\n";
                return;
            }

            // The dialog appears only after the unlit handle is confirmed as carried, and its
            // answer is checked before the slate is.
            WithWhatPrompt wwp = new WithWhatPrompt();
            wwp.ShowDialog();
            if (wwp.Response.Length < 4 || wwp.Response.Substring(0, 4).ToUpper() != "SLAT")
            {
              this.szActionDescription += "Sorry, but that won't light anything.\n";
              return;
            }

            if (this.ob[25].room != 18)
            {
                this.szActionDescription += "You aren't holding it.\n";
                return;
            }

            this.szActionDescription += "Ok, it's lit.\n";
            // The unlit handle is swapped for the lit one, which is the one that cuts the post.
            this.ob[38].room = 18;
            this.ob[24].room = 0;
        }

        /// <summary>
        /// Jumping does something only at the two ravine edges, rooms 9 and 10.
        /// </summary>
        private void verb_jump()
        {
            if (this.cp != 9 && this.cp != 10)
            {
                this.szActionDescription += "Ok\n";
                return;
            }

            // The jump needs the small, weaker canister carried; the large one does not count, and
            // the player dies without the small one.
            if (this.ob[14].room != 18)
            {
                this.szActionDescription += "You didn't make it.  You are crashed to bits.\n";
                this.adventure_over();
                return;
            }

            this.szActionDescription += "You made it.\n";
            // A successful jump switches between rooms 9 and 10.
            if (this.cp == 9)
                this.cp = 10;
            else
                this.cp = 9;
        }

        /// <summary>
        /// SWITCH ignores the noun and toggles the cylinder in the inventory, turning an activated
        /// cylinder back off before trying to activate a plain one.
        /// </summary>
        private void verb_switch()
        {
            if (this.ob[18].room == 18)
            {
                this.szActionDescription += "Ok\n";
                this.ob[18].room = 0;
                this.ob[17].room = 18;
                return;
            }

            if (this.ob[17].room != 18)
            {
                this.szActionDescription += "You aren't holding it.\n";
                return;
            }

            this.szActionDescription += "The cylinder emits a whir, although you can't see anything happening to it.\n";
            this.ob[18].room = 18;
            this.ob[17].room = 0;
        }

        private void verb_help()
        {
            // In the control room, HELP names the ship's computer.
            if (this.cp == 3)
            {
                this.szActionDescription += "The space ship's onboard computer is named Scotty.\n";
                return;
            }

            // Carrying the leaves without wearing them gets a hint about their green color.
            if (this.ob[8].room == 18 && this.ob[9].room == 0)
            {
                this.szActionDescription += "What do plant leaves have that makes them green?\n";
                return;
            }

            this.szActionDescription += "Sorry, but I can only describe what you see.\n";
        }

        /// <summary>
        /// REMOVE with no noun only asks "remove what?".
        /// </summary>
        private void verb_remove(NounType noun)
        {
            if (noun == NounType.none)
            {
                this.verb_what();
                return;
            }

            // Removing clears the worn marker and leaves the item in the inventory, unlike
            // dropping it.
            if (noun == NounType.PLAN || noun == NounType.LEAV)
            {
                if (this.ob[9].room != 18)
                {
                    this.szActionDescription += "You aren't wearing it.\n";
                    return;
                }

                this.szActionDescription += "Ok\n";
                this.ob[9].room = 0;
                return;
            }

            if (noun == NounType.HELM)
            {
                if (this.ob[11].room != 18)
                {
                    this.szActionDescription += "You aren't wearing it.\n";
                    return;
                }

                this.szActionDescription += "Ok\n";
                this.ob[11].room = 0;
                return;
            }

            if (noun == NounType.BELT)
            {
                if (this.ob[13].room != 18)
                {
                    this.szActionDescription += "You aren't wearing it.\n";
                    return;
                }

                this.szActionDescription += "Ok\n";
                this.ob[13].room = 0;
                // Taking the belt off also undoes the hook.
                this.canisterHooked = false;
                return;
            }

            // Any other noun is treated as something not worn.
            this.szActionDescription += "You aren't wearing it.\n";
        }

        /// <summary>
        /// Save the game and all appropriate state information to disk
        /// </summary>
        internal void SaveGame()
        {
          // Save is a no-op when a game is not in progress/started.
          if (this.textBoxCommand.Visibility != Visibility.Visible)
          {
            return;
          }

          // The dialog suggests the .sav extension and lists only .sav files.
          Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
          saveFileDialog.DefaultExt = ".sav";
          saveFileDialog.Filter = "Save files (.sav)|*.sav";
          Nullable<bool> result = saveFileDialog.ShowDialog();

          // If the dialog is cancelled or closed, the result is false and nothing is written.
          if (result.HasValue)
          {
            if (result == true)
            {
              string szFilename = saveFileDialog.FileName;

              System.IO.StreamWriter swOut;

              try
              {
                // A file that cannot be created is reported in the log, and the method returns
                // without saving.
                swOut = new System.IO.StreamWriter(szFilename);
              }
              catch (Exception ex)
              {
                this.szActionDescription += "Error creating file \"" + szFilename + "\":\n" +
                                            ex.Message + "\n";
                return;
              }

              // One value per line: the rooms of all 40 objects from index 0, the three exits that
              // verbs open (room 8 north, room 4 down, room 14 east), the current room, the
              // viewscreen as its integer value, the hook flag and the countdown. verb_load reads
              // them in the same order, so both methods must change together.
              for (int i = 0; i < this.ob.Length; i++)
              {
                swOut.WriteLine(this.ob[i].room);
              }

              swOut.WriteLine(this.p[8].exit[0]);
              swOut.WriteLine(this.p[4].exit[5]);
              swOut.WriteLine(this.p[14].exit[2]);
              swOut.WriteLine(this.cp);
              swOut.WriteLine((int)this.viewscreenState);
              // A bool is written as True or False, which bool.Parse reads back.
              swOut.WriteLine(this.canisterHooked);
              swOut.WriteLine(this.turnsRemaining);

              swOut.Flush();
              swOut.Close();
            }
          }
        }

        void verb_save() 
        {
            /* They're wasting precious seconds... */
            if(this.turnsRemaining > 0) 
            {
                // input_command has already taken one from the countdown for this SAVE command, so
                // adding one back makes saving cost nothing.
                this.turnsRemaining++;
            }

            this.SaveGame();
        }

        /// <summary>
        /// Load a previously saved game from disk
        /// </summary>
        internal void LoadGame()
        {
          // Menu entry point for loading. verb_load returns true only when a file was chosen and
          // fully read.
          if (this.verb_load())
          {
            // Loading after the game has ended brings back the command box and lets the owner
            // window enable saving again.
            if (this.textBoxCommand.Visibility != Visibility.Visible)
            {
              this.textBoxCommand.Visibility = Visibility.Visible;
              this.textBoxCommand.Focus();

              if (this.owner != null)
              {
                this.owner.EnableSaveGameMenuItem(true);
              }
            }

            // show_room runs only after a load that succeeded, so a cancelled or failed load does
            // not run the survival checks again.
            this.show_room();
          }

          // The control repaints whether or not loading worked, since a failed load has added an
          // error to the log.
          this.InvalidateVisual();
        }

        /// <summary>
        /// The LOAD command also reaches this method through do_command, which ignores the result
        /// and runs show_room afterwards regardless.
        /// </summary>
        private bool verb_load()
        {
          Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
          openFileDialog.DefaultExt = ".sav";
          openFileDialog.Filter = "Save files (.sav)|*.sav";
          Nullable<bool> result = openFileDialog.ShowDialog();

          // Cancelling the dialog returns false and leaves the game untouched.
          if (result.HasValue == true && result == true)
          {
            string szFilename = openFileDialog.FileName;

            System.IO.StreamReader srIn;
            string szLine;

            try
            {
              srIn = new System.IO.StreamReader(szFilename);
            }
            catch (Exception ex)
            {
              // A file that cannot be opened is reported, and the current game goes on unchanged.
              this.szActionDescription += "Could not open \"" + szFilename + "\":\n" + ex.Message + "\n";
              return false;
            }

            try
            {
              for (int i = 0; i < this.ob.Length; i++)
              {
                // ReadLine returns null at the end of the file, and int.Parse then throws, so a
                // short file lands in the catch below just like a malformed line.
                szLine = srIn.ReadLine();

                this.ob[i].room = int.Parse(szLine);
              }

              szLine = srIn.ReadLine();
              this.p[8].exit[0] = int.Parse(szLine);

              szLine = srIn.ReadLine();
              this.p[4].exit[5] = int.Parse(szLine);

              szLine = srIn.ReadLine();
              this.p[14].exit[2] = int.Parse(szLine);

              szLine = srIn.ReadLine();
              this.cp = int.Parse(szLine);

              szLine = srIn.ReadLine();
              this.viewscreenState = (ViewscreenState)int.Parse(szLine);

              szLine = srIn.ReadLine();
              this.canisterHooked = bool.Parse(szLine);

              szLine = srIn.ReadLine();
              this.turnsRemaining = int.Parse(szLine);

              srIn.Close();
            }
            catch (Exception ex)
            {
              // Values read before the error are already in the tables, so the game is ended
              // rather than continued from a mixed state.
              srIn.Close();
              this.szActionDescription += "Error reading \"" + szFilename + "\":\n" + ex.Message + "\n";
              this.adventure_over();
              return false;
            }

            return true;
          }

          return false;
        }

        /// <summary>
        /// Something happened, the game/adventure is now complete.  
        /// Dramatic Pause for effect, and all that.
        /// </summary>
        private void adventure_over()
        {
          // Hiding the box marks the game as over: it can no longer take input, DrawContents drops
          // the prompt, SaveGame does nothing, and LoadGame checks the box to bring it back.
          this.textBoxCommand.Visibility = Visibility.Hidden;

          // Without an owner window, only the box is hidden.
          if (this.owner != null)
          {
            this.owner.EnableSaveGameMenuItem(false);
          }

          // The closing message goes into the log, so it shows in the next repaint.
          this.szActionDescription += "\n\nThe adventure has ended.\n\n";
        }
    }
}
