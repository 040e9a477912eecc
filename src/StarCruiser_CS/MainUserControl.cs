/*
 * Runs a text adventure inside a WPF user control. The player types commands into textBox1, and
 * each Return key press either handles a button-panel choice or parses a verb and noun and passes
 * them to a verb handler. Game state lives in shared fields: the room table p, the object table ob
 * (whose room numbers also act as location and status flags), the current room cp, the
 * self-destruct countdown and the panel mode flag. Handlers append messages to
 * szActionDescription, and do_command then rebuilds szRoomDescription through show_room. The key
 * handler trims the log and invalidates the control so OnRender draws both texts, while save and
 * load write and read one fixed sequence of numbers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.IO;

namespace StarCruiser
{
	/// <summary>
	/// Interaction logic for MainUserControl.xaml
	/// </summary>
	public partial class MainUserControl : UserControl
	{
		/// <summary>
		/// Shared random source for the alien's shot in show_room and the player's shot in
		/// verb_shoot.
		/// </summary>
		public Random rnd = new Random();

		/// <summary>
		/// One room of the map; its index in p is the room number that cp and every exit value
		/// refer to.
		/// </summary>
		private struct place
		{
			public string name;
			/// <summary>
			/// An exit value of 0 means no passage that way. The index order north, south, east,
			/// west is the same order used by move_dir's direc argument and by the direction names
			/// in show_room.
			/// </summary>
			public int[] exit; // exits: north, south, east, west

			/// <summary>
			/// Always allocates a fresh four-slot array, so rooms never share exits and verb_press,
			/// verb_open and verb_lift can change one room's exits on their own.
			/// </summary>
			public place(string theName, int north, int south, int east, int west)
			{
				exit = new int[4];
				name = theName;
				exit[0] = north;
				exit[1] = south;
				exit[2] = east;
				exit[3] = west;
			}
		}

		// Given description of each place aka room in the game
		private place[] p;

		/// <summary>
		/// One game object; its index in ob is the object number that the handlers test directly,
		/// for example ob[6] for the lamp.
		/// </summary>
		private struct adventure_object
		{
			public string name;
			/// <summary>
			/// Values 1 to 23 are rooms, 0 means the object is out of play, 24 means the player
			/// holds it, and 25 is used only for the eaten pill, which verb_lift reads as the
			/// strength flag.
			/// </summary>
			public int room;

			public adventure_object(string theName, int startingRoom)
			{
				name = theName;
				room = startingRoom;
			}
		}

		// Objects and their starting rooms
		private adventure_object[] ob;

		/// <summary>
		/// Index into p. It starts at 1, the outside, which has no exits, so only ZLP (verb_zlp)
		/// can move the player from there.
		/// </summary>
		private int cp = 1;				// cp for current room position
		/// <summary>
		/// Zero means no countdown. It is set to 20 by panel button 1 and lowered by one in
		/// input_command for each successfully parsed command.
		/// </summary>
		private int turnsRemaining = 0;	// turns remaining with self destruct sequence enabled
		/// <summary>
		/// While true, textBox1_KeyDown reads the input as a button number instead of a verb and
		/// noun, so neither the countdown nor show_room runs.
		/// </summary>
		private bool mode2 = false;		// true while the button panel is in use

		// words of the last command as typed
		private string verb_str;
		/// <summary>
		/// The raw words are kept so that error messages can echo the player's own spelling rather
		/// than the four-letter match.
		/// </summary>
		private string noun_str;

		/// <summary>
		/// initialize_game must run before show_room, because show_room reads p and ob. In room 1
		/// with no countdown and no alien present, show_room appends nothing, so the intro text
		/// assigned below becomes the whole log.
		/// </summary>
		public MainUserControl()
		{
			InitializeComponent();

			initialize_game();
			show_room();

			// Add the initial text
			szActionDescription = "An alien star cruiser has landed near the outskirts of a large town.  A few\n" +
				"aliens have gone in and out from time to time, but nothing big has ever come\n" +
				"from it - until several people tried to explore it.  Very few managed to make\n" +
				"it in, but only one managed to make it out, scribble a note on the side of the\n" +
				"ship, and die immediately afterward.  Now, it's your turn.\n";

			// Gives the input box keyboard focus so the player can type at once.
			textBox1.Focus();
		}

		/// <summary>
		/// Rebuilt from scratch by show_room after each command and drawn at the top of the
		/// control.
		/// </summary>
		string szRoomDescription; // stringfor room contents
		/// <summary>
		/// A running log that handlers append to. It is trimmed to about 1024 characters and drawn
		/// just above the input box.
		/// </summary>
		string szActionDescription; // string for right side description

		/// <summary>
		/// All game text is drawn here rather than by child controls, so every state change needs
		/// an InvalidateVisual call before it appears.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext)
		{
			base.OnRender(drawingContext);

			DrawContents(drawingContext);
		}

		/// <summary>
		/// Drops whole lines from the front until the log is at most 1024 characters. If no newline
		/// is left, it stops and leaves the log longer than the limit.
		/// </summary>
		void trim_action_text()
		{
			while (szActionDescription.Length > 1024)
			{
				int linebreak = szActionDescription.IndexOf('\n');

				if (linebreak == -1)
					return; // max size word is longer

				szActionDescription = szActionDescription.Substring(linebreak + 1);
			}
		}

		private void initialize_game()
		{
			// Entry 0 is a placeholder so that room numbers can index the array directly. For
			// example, room 2 has north 5, south 4 and east 3. The south exits of rooms 4 and 11
			// and the east exit of room 19 start closed and are opened during play.
			p = new place[24] {
				new place("",                  0,  0,  0,  0),
				new place("the outside of the star cruiser.\nThere's a note on its side saying \"entry word -- ZLP\"",                  0,  0,  0,  0),
				new place("the star cruiser's port of entry",                                                   5,  4,  3,  0),
				new place("the room of illumination",                                                           6,  7,  0,  2),
				new place("the room of opening",                                                                2,  0,  7,  0),
				new place("a very wet room",                                                                    0,  2,  6,  0),
				new place("security outpost # 1",                                                               0,  3,  9,  5),
				new place("the room of reflection",                                                             3,  0,  0,  4),
				new place("the weapon's room",                                                                  4,  0,  0,  0),
				new place("security outpost # 1.5",                                                             0, 11,  0,  6),
				new place("security outpost # 2",                                                              23,  0, 22,  0),
				new place("the foot of a southbound iron gate",                                                 9,  0,  0,  0),
				new place("an \"L\" intersection",                                                                 11,  0, 13,  0),
				new place("the bottom of a hatch",                                                             15,  0, 14, 12),
				new place("the room of mystery",                                                                0,  0,  0, 13),
				new place("the aliens' burial chamber",                                                         0, 13,  0,  0),
				new place("the top of the hatch",                                                              21, 17, 19,  0),
				new place("the star cruiser's *strong*-hold",                                                  16, 18,  0,  0),
				new place("the star cruiser's kitchen",                                                        17,  0,  0,  0),
				new place("an area with some bars",                                                            21,  0,  0, 16),
				new place("the round room",                                                                     0,  0,  0, 19),
				new place("a \"T\" intersection",                                                                 22, 19,  0, 16),
				new place("security outpost # 1.7",                                                             0, 21,  0, 10),
				new place("the *control room*",                                                                 0, 10,  0,  0)
			};

			// Entry 0 is a placeholder that sits in room 0. MapNounToObject returns 0 for nouns
			// with no object, so a take or drop of those nouns finds nothing. Entries that start
			// in room 0 (the sharp key, the open coffin and the pill) are brought into play later
			// by the handlers.
			ob = new adventure_object[22] {
				new adventure_object("",                                          0),
				new adventure_object("Bucket of water",                           5),
				new adventure_object("Dull key",                                  4),
				new adventure_object("Sharp key",                                 0),
				new adventure_object("Button on the south wall",                  4),
				new adventure_object("Ray gun",                                   8),
				new adventure_object("Shining lamp",                              3),
				new adventure_object("Hand mirror",                               7),
				new adventure_object("=Threatening little alien=",                6),
				new adventure_object("=Threatening little robot=",                9),
				new adventure_object("Closed hatch",                             13),
				new adventure_object("Mysterious ring",                          14),
				new adventure_object("Closed coffin",                            15),
				new adventure_object("Open coffin with key sharpener inside",     0),
				new adventure_object("Small envelope",                           17),
				new adventure_object("Large pill",                                0),
				new adventure_object("Large amount of good food",                18),
				new adventure_object("Set of east-facing, heavily closed bars", 19),
				new adventure_object("Silver ball",                              20),
				new adventure_object("=Deadly prismatic square=",                22),
				new adventure_object("Panel of 3 buttons",                       23),
				new adventure_object("South-facing iron gate",                   11),
			};

			// Resets position and modes. Exits that play has opened are reset only because p is
			// rebuilt above.
			cp = 1;
			turnsRemaining = 0;
			mode2 = false;
		}

		/// <summary>
		/// Builds the room text and then applies the effects of being in the room: winning outside
		/// during the countdown, or drawing the alien's fire.
		/// </summary>
		private void show_room()
		{
			string[] direc = { "North", "South", "East", "West" };

			// Rooms 12 to 23 are dark unless the lamp (ob[6]) is held (24) or lying in this room.
			// In the dark, the ending and attack checks below are skipped as well.
			if (cp > 11 &&
				ob[6].room != 24 &&
				ob[6].room != cp)
			{ // dark room!
				szRoomDescription = "It's too dark to see!";
			}
			else
			{
				szRoomDescription = "You are in " + p[cp].name + ".";

				// room text
				bool bonce = false;
				int line_length = 0; // length of the current line, for wrapping
				// Lists objects in ascending object number, starting at 1 so the placeholder is
				// skipped.
				for (int i = 1; i < ob.Length; i++)
					if (ob[i].room == cp)
					{ // object is in room
						if (!bonce)
						{
							szRoomDescription += "  Visible items:\n\n";
							bonce = true;
						}
						// hopeless text wrap work arounds
						if (ob[i].name.Length + line_length > 77)
						{
							// Wraps the line before an item that would push it past 77 characters.
							// For example, with line_length 70 and a 10-character name, 80 > 77,
							// so the item starts a new line.
							szRoomDescription += "\n";
							line_length = 0;
						}

						szRoomDescription += ob[i].name + ".  ";
						// The 3 counts the trailing ".  " added after each name.
						line_length += ob[i].name.Length + 3;
					}
				// exit text
				bonce = false;
				// The exit names come from direc in the same index order as exit, so exit[2]
				// prints "East".
				for (int i = 0; i < 4; i++)
					if (p[cp].exit[i] != 0)
					{
						if (!bonce)
						{
							szRoomDescription += "\n\nObvious exits:";
							bonce = true;
						}

						szRoomDescription += " " + direc[i];
					}


				// ending
				if (cp == 1 && turnsRemaining > 0)
				{
					// Reaching room 1 while the countdown is still above zero wins the game.
					szActionDescription += "\nYou've made it outside!\n" +
												"Suddenly, the entire star cruiser explodes.  You have just saved the Earth from\n" +
												"alien attack.\n";
					adventure_over();
					return;
				}

				// attacking
				if (ob[8].room == cp)
				{
					// The alien fires on every visit and after every command taken in its room,
					// because do_command calls show_room each time.
					szActionDescription += "The alien fires at you!!\n";
					// Random.Next excludes its upper bound. Without the mirror the result is 1 or
					// 2, so the shot kills half the time. With the mirror held it is 1, 2 or 3, so
					// death comes one time in three.
					switch (rnd.Next(1, ob[7].room == 24 ? 4 : 3))
					{
						case 1: szActionDescription += "You successfully dodge the beam!!\n"; break;
						case 2: szActionDescription += "The beam got you!!\n"; die(); break;
						case 3: szActionDescription += "The beam bounces harmlessly off your mirror.\n"; break;
					}
				}
			}
		}

		/// <summary>
		/// The log is drawn first and bottom-anchored so that its newest line sits 5 pixels above
		/// the input box and older lines rise upward. The white band drawn next then covers any log
		/// lines that reach the room text.
		/// </summary>
		void DrawContents(DrawingContext dc)
		{
			Point txtpos = textBox1.TranslatePoint(new Point(0, 0), this);

			// Print the bottom
			FormattedText ft = new FormattedText(szActionDescription,
				System.Globalization.CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				new Typeface("Verdana"),
				12, Brushes.Black);
			// txtpos is the input box's top-left corner in this control's coordinates, so
			// subtracting ft.Height lifts the whole log above it.
			dc.DrawText(ft, new Point(5, txtpos.Y - ft.Height - 5));

			// Print the room description on a white band
			ft = new FormattedText(szRoomDescription,
				System.Globalization.CultureInfo.CurrentCulture,
				FlowDirection.LeftToRight,
				new Typeface("Verdana"),
				12, Brushes.Black);
			// The fixed width of 2000 makes the band and rule span any normal window width.
			dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, 2000, ft.Height + 12));
			dc.DrawText(ft, new Point(5, 5));
			dc.DrawLine(new Pen(Brushes.Black, 1), new Point(0, ft.Height + 10), new Point(2000, ft.Height + 10));

			// The prompt is drawn only while input is possible; adventure_over hides the box,
			// which also hides the prompt.
			if (textBox1.Visibility == Visibility.Visible)
			{
				ft = new FormattedText("  ------> What now? ",
					System.Globalization.CultureInfo.CurrentCulture,
					FlowDirection.LeftToRight,
					new Typeface("Verdana"),
					12, Brushes.Black);
				dc.DrawText(ft, new Point(5, txtpos.Y + 4));
			}
		}

		/// <summary>
		/// Only the Return key acts. It echoes the command into the log, runs it, clears the box,
		/// trims the log and requests a redraw.
		/// </summary>
		private void textBox1_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				string cmd = textBox1.Text;
				szActionDescription += "  ------> What now? " + cmd + "\n";

				if (mode2)
				{
					int command;
					// If parsing fails, command stays 0, so non-numbers fall into the out-of-range
					// message below.
					int.TryParse(cmd, out command);
					// Button numbers are handled only here: 1 starts or restarts the 20-turn
					// countdown, 2 cancels a running one, 3 ends the game and 4 returns to normal
					// mode.
					if (command < 1 || command > 4)
						szActionDescription += "Enter your choice as button 1, button 2, button 3, or" +
				   					   "\n4 -- return to normal mode.\n";
					else if (command == 4)
					{
						szActionDescription += "You are back in the normal mode.\n";
						mode2 = false;
					}
					else if (command == 1)
					{
						szActionDescription += "You've started the self-destruct countdown at 20 seconds!!\n";
						turnsRemaining = 20;
					}
					else if (command == 2)
					{
						if (turnsRemaining > 0)
						{
							szActionDescription += "Self-destruct sequence terminated.\n";
							turnsRemaining = 0;
						}
						else
						{
							szActionDescription += "Nothing happens.\n";
						}
					}
					else if (command == 3)
					{
						szActionDescription += "You are now the commander of the star cruiser.  Suddenly, Federation H.Q.\n" +
							   								 "appears on the screen, and tells you that this is the \"Enterprise\", and that\n" +
															 "you must stop the Klingons.  To continue, play \"Another Star-Trek Game\".\n";
						adventure_over();
					}
				}
				else
				{
					// get input
					int verb;
					NounType noun;

					// do_command runs only when both words are recognized and the countdown has
					// not just reached zero.
					if (input_command(cmd, out verb, out noun))
					{
						do_command(verb, noun);
					}
				}

				// Clearing the box after each command means the next one is typed fresh.
				textBox1.Text = string.Empty;

				trim_action_text();
				InvalidateVisual();
			}
		}

		/// <summary>
		/// The order of members must match s_noun in input_command, because a match is found by
		/// indexing s_noun with the enum's integer value. last marks the end of the search.
		/// </summary>
		enum NounType
		{
			none,
			BUCK,
			WATE,
			KEY,
			BUTT,
			RAY,
			GUN,
			LAMP,
			MIRR,
			ALIE,
			ROBO,
			HATC,
			RING,
			COFF,
			SHAR,
			ENVE,
			PILL,
			FOOD,
			BARS,
			SILV,
			BALL,
			GATE,
			PRIS,
			SQUA,
			ZLP,
			last,
		};

		/// <summary>
		/// Splits the command at the first space into a verb and the rest of the line as the noun.
		/// Both are cut to four letters, put in upper case and looked up. It returns false, with a
		/// message already logged, for an unknown word or a countdown that runs out.
		/// </summary>
		bool input_command(string szCommand, out int verb, out NounType noun)
		{
			// A verb's position in this array is the case number used in do_command, so inserting
			// an entry shifts every later verb.
			string[] s_verb = {
							"", "NORT", "N", "SOUT", "S", "EAST", "E", "WEST", "W", "GET", "TAKE", "DROP", "PUT", "ZLP",
							"SPLA", "KILL", "FIRE", "SHOO", "PRES", "PUSH", "OPEN", "UNLO", "CLIM", "EAT", "THRO", "SHAR",
							"I", "INVE", "LOOK", "HELP", "QUIT", "LIFT", ".", "P", "SAY" };

			// Position k must hold the name of NounType value k.
			string[] s_noun = {
							"", "BUCK", "WATE", "KEY", "BUTT", "RAY", "GUN", "LAMP", "MIRR", "ALIE", "ROBO", "HATC", "RING",
							"COFF", "SHAR", "ENVE", "PILL", "FOOD", "BARS", "SILV", "BALL", "GATE", "PRIS", "SQUA", "ZLP" };

			verb = 0;
			noun = NounType.none;

			verb_str = String.Empty;
			noun_str = String.Empty;

			// find verb
			int i = 0;
			// The loop stops at the first space or at the end of the string. For "take bucket", i
			// is 4.
			for (; i < szCommand.Length && szCommand[i] != ' '; i++) ;
			verb_str = szCommand.Substring(0, i);

			// find noun
			if (i < 30)
			{
				// Skips any run of spaces. Everything after them, including further words, becomes
				// the noun, so "get bucket of water" gives "bucket of water".
				int j = i;
				for (; j < szCommand.Length && szCommand[j] == ' '; j++) ;
				if (j < szCommand.Length)
				{
					noun_str = szCommand.Substring(j);
				}
			}

			// match verb
			string s = verb_str;
			// Only four letters are compared, so "NORTHWARD" matches "NORT" and "Lampshade"
			// matches LAMP.
			if (s.Length > 4)
				s = s.Substring(0, 4);
			s = s.ToUpper();
			
			// The search starts at 1 so that an empty verb, from an empty or space-led command,
			// does not match the empty entry 0.
			i = 1;
			for (; i < s_verb.Length && s != s_verb[i]; i++);
			if (i < s_verb.Length)
				verb = i;
			else
			{
				szActionDescription += "I don't know how to \"" + verb_str + "\" something.\n";
				return false;
			}

			// match noun
			if (noun_str != string.Empty)
			{
				s = noun_str;
				if (s.Length > 4)
					s = s.Substring(0, 4);
				s = s.ToUpper();

				// Starting past none keeps an unrecognized noun from matching the empty first
				// entry.
				NounType j = NounType.none + 1;
				for (; j < NounType.last && s != s_noun[(int)j]; j++);
				if (j < NounType.last)
					noun = j;
				else
				{
					szActionDescription += "I don't know what \"" + noun_str + "\" is.\n";
					return false;
				}
			}

			// The countdown ticks only for commands that parse, and the tick is logged before the
			// command's own output.
			if (turnsRemaining > 0)
			{
				turnsRemaining--;
				szActionDescription += turnsRemaining + " seconds remain....\n";
				// When the count reaches zero, the command that caused it is never carried out.
				if (turnsRemaining == 0)
				{
					szActionDescription += "B O O M ! !\nThe star cruiser just exploded -- with you in it!!\n";
					die();
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Runs the handler for a verb number from input_command and then always refreshes the room
		/// through show_room, which may also fire the alien or end the game.
		/// </summary>
		void do_command(int verb, NounType noun)
		{
			switch (verb)
			{
				case 1: // NORT
				case 2: // N
					move_dir(0);
					break;

				case 3: // SOUT
				case 4: // S
					move_dir(1);
					break;

				case 5: // EAST
				case 6: // E
					move_dir(2);
					break;

				case 7: // WEST
				case 8: // W
					move_dir(3);
					break;

				case 9: // GET
				case 10: // TAKE
					verb_take(noun);
					break;

				case 11: // DROP
				case 12: // PUT
					verb_drop(noun);
					break;

				case 13: // ZLP
					verb_zlp();
					break;

				case 14: // SPLA
					verb_splash();
					break;

				case 15: // KILL
					verb_kill();
					break;

				case 16: // FIRE
					verb_fire();
					break;

				case 17: // SHOO
					verb_shoot();
					break;

				case 18: // PRES
				case 19: // PUSH
					verb_press(noun);
					break;

				case 20: // OPEN
				case 21: // UNLO
					verb_open(noun);
					break;

				case 22: // CLIM	
					verb_climb();
					break;

				case 23: // EAT	
					verb_eat(noun);
					break;

				case 24: // THRO
					verb_throw(noun);
					break;

				case 25: // SHAR
					verb_sharpen(noun);
					break;

				case 26: // I
				case 27: // INVE
					verb_inventory();
					break;

				case 28: // LOOK
					verb_look();
					break;

				case 29: // HELP
					verb_help();
					break;

				case 30: // QUIT
					verb_quit();
					break;

				case 31: // LIFT
					verb_lift(noun);
					break;

				case 32: // "."
					verb_take(noun);
					break;

				case 33: // "P"
					verb_drop(noun);
					break;

				case 34: // SAY
					verb_say(noun);
					break;

			}

			show_room();
		}

		/*
		 * verb functions
		 */

		void move_dir(int direc)
		{
			// A missing exit is where darkness kills. The dark test is the same one used in
			// show_room, so in a dark room only a wrong direction is fatal.
			if (p[cp].exit[direc] == 0)
			{ // nogo
				if (cp > 11 && ob[6].room != cp && ob[6].room != 24)
				{ // dark room
					szActionDescription += "You fell and broke your neck!  You're dead!\n";
					adventure_over();
					return;
				}
				szActionDescription += "There is no way to go that direction.\n";
				return;
			}
			// Guards are checked before the move, so they block only the exits of the room they
			// stand in: the robot blocks south, the alien blocks south and west, and the prism
			// blocks west.
			if (ob[9].room == cp &&
				direc == 1)
			{ // robot guarding south
				szActionDescription += "The robot will not let you pass!\n";
				return;
			}
			if (ob[8].room == cp)
			{ // alien guarding south and west
				if (direc == 1 || direc == 3)
				{
					szActionDescription += "The alien will not let you pass!\n";
					return;
				}
			}
			if (ob[19].room == cp &&
				direc == 3)
			{ // prism guarding west
				szActionDescription += "The prismatic square will not let you pass!\n";
				return;
			}

			// Moves through the exit table. show_room then describes the new room.
			cp = p[cp].exit[direc];
			szActionDescription += "Ok\n";
		}

		/// <summary>
		/// Shared reply for verbs typed without the noun they need.
		/// </summary>
		void verb_what()
		{
			szActionDescription += verb_str + " what?\n";
		}

		/// <summary>
		/// Turns a noun into an object number. A few nouns pick between two objects by checking
		/// whether the first is in the given room. verb_take passes the current room and verb_drop
		/// passes 24, the inventory.
		/// </summary>
		int MapNounToObject(NounType noun, int room)
		{
			switch (noun)
			{
				case NounType.BUCK: return 1;
				case NounType.WATE: return 1;
				// If the dull key (2) is in that room, it is chosen; otherwise the sharp key (3)
				// is chosen, even when neither is there.
				case NounType.KEY: return ob[2].room == room ? 2 : 3;
				// The panel (20) is preferred when it is in the room; otherwise the south-wall
				// button (4) is chosen.
				case NounType.BUTT: return ob[20].room == room ? 20 : 4;
				case NounType.RAY: return 5;
				case NounType.GUN: return 5;
				case NounType.LAMP: return 6;
				case NounType.MIRR: return 7;
				case NounType.ALIE: return 8;
				case NounType.ROBO: return 9;
				case NounType.HATC: return 10;
				case NounType.RING: return 11;
				case NounType.COFF: return ob[12].room == room ? 12 : 13;
				case NounType.SHAR: return 13;
				case NounType.ENVE: return 14;
				case NounType.PILL: return 15;
				case NounType.FOOD: return 16;
				case NounType.BARS: return 17;
				case NounType.SILV: return 18;
				case NounType.BALL: return 18;
				case NounType.GATE: return 21;
				case NounType.PRIS: return 19;
				case NounType.SQUA: return 19;
			}
			// Reached for none, ZLP and last. Object 0 always sits in room 0, so take and drop
			// report that it is not here or not held.
			return 0;
		}

		void verb_take(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			// These nouns name fixed scenery or a word, so they are refused before the carry limit
			// or location is checked.
			switch (noun)
			{
				case NounType.BUTT:
				case NounType.ALIE:
				case NounType.ROBO:
				case NounType.HATC:
				case NounType.COFF:
				case NounType.SHAR:
				case NounType.BARS:
				case NounType.GATE:
				case NounType.PRIS:
				case NounType.SQUA:
				case NounType.ZLP:
				case NounType.last:
					szActionDescription += "It's beyond your power to do that.\n";
					return;
			}

			// how many objects are in player's inventory?
			int count = 0;
			for (int i = 1; i < ob.Length; i++)
				if (ob[i].room == 24)
					count++;
			// More than six held means seven or more. With six held the take goes ahead, so at
			// most seven objects can be carried this way.
			if (count > 6)
			{
				szActionDescription += "You are currently holding too much. Try: TAKE INVENTORY\n";
				return;
			}

			// The object must be in the current room, so for example TAKE KEY fails when only the
			// sharp key is held.
			int obj = MapNounToObject(noun, cp);
			if (ob[obj].room != cp)
			{
				szActionDescription += "You don't see it here.\n";
				return;
			}

			szActionDescription += "Ok\n";
			ob[obj].room = 24;
		}

		void verb_drop(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			// Searching with room 24 means KEY picks the dull key if it is held, and otherwise the
			// sharp key.
			int obj = MapNounToObject(noun, 24);

			if (ob[obj].room != 24)
			{
				szActionDescription += "You don't have it.\n";
				return;
			}

			szActionDescription += "Ok\n";
			ob[obj].room = cp;
		}

		/// <summary>
		/// Switches between rooms 1 and 2, the only way across the ship's entrance. In any other
		/// room it does nothing.
		/// </summary>
		void verb_zlp()
		{
			if (cp > 2)
				szActionDescription += "Nothing happens.\n";
			else if (cp == 2)
			{
				szActionDescription += "Ok\n";
				cp = 1;
			}
			else
			{
				szActionDescription += "Ok\n";
				cp = 2;
			}
		}

		/// <summary>
		/// The bucket stays held and full after each splash, so it can be used again.
		/// </summary>
		void verb_splash()
		{
			if (ob[1].room != 24)
			{
				szActionDescription += "You have nothing to splash with!\n";
			}
			else if (ob[9].room != cp)
			{
				szActionDescription += "The ground is wet.  The bucket mystically refills!\n";
			}
			else
			{
				szActionDescription += "As the bucket mystically refills, the water hits the robot and short-circuits\n" +
								   						  "it!  It suddenly disintegrates.\n";
				// The robot leaves play, which lifts its block on the south exit in move_dir.
				ob[9].room = 0;
			}
		}

		void verb_kill()
		{
			szActionDescription += "Be more specific as to how.\n";
		}

		/// <summary>
		/// FIRE never shoots; it only points the player to SHOOT.
		/// </summary>
		void verb_fire()
		{
			if (ob[5].room != 24)
			{
				szActionDescription += "You've nothing to " + verb_str + "!!\n";
			}
			else
			{
				szActionDescription += "Try: SHOOT.\n";
			}
		}

		/// <summary>
		/// The robot and the prism are checked before the alien, so the shot always reflects while
		/// either one is in the room.
		/// </summary>
		void verb_shoot()
		{
			if (ob[5].room != 24)
			{
				szActionDescription += "You've nothing to shoot with!!\n";
			}
			else if (ob[9].room == cp ||
							   ob[19].room == cp)
			{
				szActionDescription += "The beam reflects harmlessly off the opponent's shiny surface!!\n";
			}
			else if (ob[8].room != cp)
			{
				szActionDescription += "There is nothing here to attack!!\n";
			}
			else if (rnd.Next(1, 3) == 1)
			{
				szActionDescription += "The alien dodges, and you miss!!\n";
			}
			else
			{
				// rnd.Next(1, 3) gives 1 or 2, so each shot at the alien hits half the time.
				szActionDescription += "You've disintegrated a little alien.\nHis body vanishes in a cloud of greasy black smoke.\n";
				// A hit moves the alien to room 10, where it guards again. Only a hit scored in
				// room 10 takes it out of play.
				ob[8].room = 10;
				if (cp == 10)
					ob[8].room = 0;
			}
		}

		/// <summary>
		/// Handles both buttons. The south-wall button opens a passage once, and the panel switches
		/// input into button mode.
		/// </summary>
		void verb_press(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}
			if (noun != NounType.BUTT)
			{
				szActionDescription += "You can't " + verb_str + " a " + noun_str + "!!\n";
				return;
			}
			// The wall button is tried first, so the panel is reached only when no wall button is
			// present.
			if (ob[4].room == cp)
			{
				szActionDescription += "The south wall suddenly flies open.\n";
				ob[4].room = 0;
				// Room 4's south exit leads to room 8, the weapon's room, from now on. verb_save
				// stores this exit.
				p[4].exit[1] = 8;
				return;
			}
			if (ob[20].room != cp)
			{
				szActionDescription += "There are no buttons here to " + verb_str + "!!\n";
				return;
			}
			szActionDescription += "You are now in Mode 2.\nEnter your choice as button 1, button 2, button 3, or\n4 -- return to normal mode.\n";
			mode2 = true;
		}

		/// <summary>
		/// Each openable noun has its own rule. Most of them need the object to be in the current
		/// room.
		/// </summary>
		void verb_open(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			if (noun == NounType.ENVE)
			{
				if (ob[14].room != 24)
				{
					szActionDescription += "You have no " + noun_str + " to " + verb_str + "!!\n";
					return;
				}
				// The pill leaves room 0 when first found. After that it is held or eaten (25), so
				// this check also blocks a second opening.
				if (ob[15].room != 0)
				{
					szActionDescription += "You've already opened it.\n";
					return;
				}
				szActionDescription += "There is a " + ob[15].name + " inside.\n";
				ob[15].room = 24;
			}
			else if (noun == NounType.COFF)
			{
				if (ob[12].room != cp)
				{
					szActionDescription += "There is no " + noun_str + " here to " + verb_str + "!!\n";
					return;
				}
				// The ring must be held. The closed coffin (12) is then replaced in this room by
				// the open coffin with the sharpener (13).
				if (ob[11].room != 24)
				{
					szActionDescription += "The coffin refuses to open.\n";
					return;
				}
				szActionDescription += "The coffin opens mysteriously.\n";
				ob[12].room = 0;
				ob[13].room = cp;
			}
			else if (noun == NounType.HATC)
			{
				if (ob[10].room != cp)
				{
					szActionDescription += "There is no " + noun_str + " here to " + verb_str + "!!\n";
					return;
				}
				// The sharp key is tested first, so holding both keys still opens the hatch.
				if (ob[3].room == 24)
				{ //  has sharp key?
					szActionDescription += "Ok, it's opened.\n";
					ob[10].room = 0;
				}
				else if (ob[2].room == 24)
				{ // has dull key.
					szActionDescription += "Your key won't fit!!\n";
				}
				else
				{ // no key
					szActionDescription += "You don't have a key!!\n";
				}
			}
			else if (noun == NounType.BARS)
			{
				if (ob[17].room != cp)
				{
					szActionDescription += "There are no " + noun_str + " here to " + verb_str + "!!\n";
					return;
				}
				szActionDescription += "They have no keyhole.\n";
			}
			else if (noun == NounType.GATE)
			{
				if (ob[21].room != cp)
				{
					szActionDescription += "There is no gate here!!\n";
					return;
				}
				// Either key opens the gate, unlike the hatch, which needs the sharp one.
				if (ob[2].room != 24 &&
					ob[3].room != 24)
				{ // dull or sharp
					szActionDescription += "You don't have a key!!\n";
					return;
				}
				szActionDescription += "Ok, it's opened southward.\n";
				ob[21].room = 0;
				// The gate starts in room 11, so this opens room 11's south exit to room 12.
				// verb_save stores this exit.
				p[cp].exit[1] = 12;
			}
			else
			{
				szActionDescription += "You can't " + verb_str + " a " + noun_str + "!!\n";
			}
		}

		/// <summary>
		/// Rooms 13 and 16 are joined only by climbing. The closed-hatch test looks only at the
		/// room the player is in.
		/// </summary>
		void verb_climb()
		{
			if (cp != 13 &&
				cp != 16)
			{
				szActionDescription += "NO!\n";
			}
			else
			{ // 13 = hatch bottom, 16 = hatch top
				if (ob[10].room == cp)
				{
					szActionDescription += "You can't climb through a closed hatch!!\n";
				}
				else
				{
					szActionDescription += "Ok\n";
					if (cp == 16)
						cp = 13;
					else
						cp = 16;

				}
			}
		}

		void verb_eat(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			if (noun == NounType.PILL)
			{
				if (ob[15].room != 24)
				{
					szActionDescription += "You don't have a " + noun_str + "!!\n";
					return;
				}
				szActionDescription += "You suddenly become very strong.\n";
				// Room 25 removes the pill from the inventory listing, since that lists only 24,
				// and lets verb_lift tear out the bars.
				ob[15].room = 25;
			}
			else if (noun == NounType.FOOD)
			{
				if (ob[16].room != 24)
				{
					szActionDescription += "You don't have any " + noun_str + "!!\n";
					return;
				}
				szActionDescription += "Thank you, it was delicious!\n";
				ob[16].room = 0;
			}
			else
			{
				szActionDescription += "You can't eat a " + noun_str + "!!\n";
			}
		}

		/// <summary>
		/// A silver ball thrown at the prism destroys it. Any other throw is handled as a drop.
		/// </summary>
		void verb_throw(NounType noun)
		{
			if (noun == NounType.SILV ||
				noun == NounType.BALL)
			{
				if (ob[19].room == cp)
				{
					if (ob[18].room != 24)
					{
						szActionDescription += "You don't have a " + noun_str + " to " + verb_str + "!!\n";
						return;
					}
					szActionDescription += "The " + noun_str + " dents the prismatic square out of existence!\n";
					// The ball lands in the room and can be picked up again, and the prism's block
					// on the west exit is lifted.
					ob[18].room = cp;
					ob[19].room = 0;
					return;
				}
			}
			// This also covers a ball thrown when no prism is present.
			verb_drop(noun);
		}

		/// <summary>
		/// Swaps the held dull key for the sharp key. The open coffin (13), with its sharpener,
		/// must be in the room.
		/// </summary>
		void verb_sharpen(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			if (noun != NounType.KEY)
			{
				szActionDescription += "Sorry, a " + noun_str + " can't be sharpened.\n";
				return;
			}
			if (ob[3].room == 24)
			{
				szActionDescription += "It's already sharpened.\n";
				return;
			}
			if (ob[2].room != 24)
			{ // no dull key
				szActionDescription += "You don't have a " + noun_str + " to " + verb_str + "!!\n";
				return;
			}
			if (ob[13].room != cp)
			{
				szActionDescription += "There is no sharpener here!\n";
				return;
			}
			szActionDescription += "Your key is now sharp.\n";
			// The dull key leaves play and the sharp key takes its place in the inventory.
			ob[2].room = 0;
			ob[3].room = 24;
		}

		/// <summary>
		/// Lists the held objects, wrapping lines the same way as the room listing in show_room.
		/// </summary>
		void verb_inventory()
		{
			szActionDescription += "You are currently holding the following:\n";

			bool holding_any = false;
			int line_length = 0;
			// Starting at 0 is harmless because object 0 never has room 24.
			for (int i = 0; i < ob.Length; i++)
				if (ob[i].room == 24)
				{	// obj is in inventory
					holding_any = true;

					// hopeless text wrap work arounds
					if (ob[i].name.Length + line_length > 77)
					{
						szActionDescription += "\n";
						line_length = 0;
					}

					// print item in inventory
					szActionDescription += ob[i].name + ".  ";
					// The 3 counts the ".  " after each name, the same as in show_room.
					line_length += ob[i].name.Length + 3;
				}

			if (!holding_any)
				szActionDescription += "Nothing at all";
			szActionDescription += "\n";
		}

		void verb_look()
		{
			szActionDescription += "You see nothing special.\n";
		}

		void verb_help()
		{
			szActionDescription += "Help yourself!\n";
		}

		void verb_quit()
		{
			szActionDescription += "Coward!\n";
			adventure_over();
		}

		/// <summary>
		/// Only the bars can be lifted, and only after the pill has been eaten.
		/// </summary>
		void verb_lift(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			if (noun != NounType.BARS)
			{
				szActionDescription += "It's unliftable.\n";
			}
			else
			{
				if (ob[17].room != cp)
				{ // iron bars
					szActionDescription += "There isn't any " + noun_str + " here.\n";
				}
				else
				{
					// 25 is the value verb_eat gives the pill when it is eaten.
					if (ob[15].room != 25)
					{ // large pill
						szActionDescription += "You're not *strong* enough!!\n";
					}
					else
					{
						szActionDescription += "The bars are ripped out of existence.  A passage now leads east.\n";
						ob[17].room = 0;
						// Room 19's east exit now leads to the round room (20). verb_save stores
						// this exit.
						p[19].exit[2] = 20;
					}
				}
			}
		}

		/// <summary>
		/// Echoes any known noun. Saying ZLP acts as the ZLP verb, so "SAY ZLP" and "ZLP" have the
		/// same effect.
		/// </summary>
		void verb_say(NounType noun)
		{
			if (noun == NounType.none)
			{
				verb_what();
				return;
			}

			szActionDescription += "Ok, \"" + noun_str + "\"\n";
			// Other nouns are only echoed.
			if (noun == NounType.ZLP)
			{
				verb_zlp();
			}
		}
		
		/*
		 * Save and Load functions
		 */

		internal void verb_save()
		{
			// Saving!
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.DefaultExt = ".sav";
			dlg.Filter = "Save files (.sav)|*.sav";

			// Show save file dialog box
			bool? result = dlg.ShowDialog();

			// Process save file dialog box results
			if (result == true)
			{
				// Save document
				string file = dlg.FileName;

				// After the object rooms, the file holds the three exits that play can change,
				// then cp and the countdown, one integer per line. verb_load reads the same order,
				// so any change here must be made there too.
				StreamWriter f;
				try
				{
					f = new StreamWriter(file);
				}
				catch (Exception e)
				{
					szActionDescription += "Error creating file \"" + file + "\":\n" + e.Message + "\n";
					return;
				}

				// save object's location states
				for (int i = 0; i < ob.Length; i++)
					f.WriteLine(ob[i].room);
				// mode2 and the input box's visibility are not written, so a loaded game always
				// starts in normal mode.
				f.WriteLine(p[4].exit[1]);	// room 4	exit south changes to open
				f.WriteLine(p[11].exit[1]); // room 11	Open iron gate south
				f.WriteLine(p[19].exit[2]); // room 19	exit east after lifting iron bars
				f.WriteLine(cp);			// location of player
				f.WriteLine(turnsRemaining);// if player is about to blow up
				f.Flush();
				f.Close();
			}
		}

		/// <summary>
		/// Reads the values in the order verb_save writes them. A missing line or non-number
		/// throws, is caught below, and ends the adventure.
		/// </summary>
		internal void verb_load()
		{
			// Loading!
			Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.DefaultExt = ".sav";
			dlg.Filter = "Save files (.sav)|*.sav";
			// Show open file dialog box
			bool? result = dlg.ShowDialog();

			// Process open file dialog box results
			if (result == true)
			{
				// Load document
				string file = dlg.FileName;

				StreamReader f;
				try
				{
					f = new StreamReader(file);
				}
				catch (Exception e)
				{
					szActionDescription += "Could not open \"" + file + "\":\n" + e.Message + "\n";
					return;
				}
				try
				{
					for (int i = 0; i < ob.Length; i++)
					{
						// For a file that is too short, ReadLine returns null and int.Parse
						// throws, which the catch below handles.
						ob[i].room = int.Parse(f.ReadLine());
					}
					p[4].exit[1] = int.Parse(f.ReadLine());
					p[11].exit[1] = int.Parse(f.ReadLine());
					p[19].exit[2] = int.Parse(f.ReadLine());
					cp = int.Parse(f.ReadLine());
					turnsRemaining = int.Parse(f.ReadLine());

					f.Close();

					// Showing the input box again lets a game that has already ended continue from
					// the loaded state.
					textBox1.Visibility = Visibility.Visible;
					show_room();

					InvalidateVisual();
				}
				catch (Exception e)
				{
					// Values read before the failure stay in place, and the game is ended.
					szActionDescription += "Error reading \"" + file + "\":\n" + e.Message + "\n";
					adventure_over();
				}
			}
		}

		/// <summary>
		/// Death always goes through adventure_over, so input stops in the same way.
		/// </summary>
		void die()
		{
			szActionDescription += "Aw!  You seem to have gotten yourself killed.\n";
			adventure_over();
		}

		/// <summary>
		/// Ending hides the input box, which stops input and makes DrawContents skip the prompt.
		/// Only a successful verb_load shows the box again.
		/// </summary>
		void adventure_over()
		{
			textBox1.Visibility = Visibility.Hidden;
			szActionDescription += "\n\nThe adventure has ended.\n\n";
		}
	}
}
