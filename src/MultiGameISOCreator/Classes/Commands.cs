/*
 * Provides the application's WPF routed UI commands, each created lazily on first access and
 * cached so that every later read of the same property returns the same instance. Each public
 * property passes its identifier to _EnsureCommand. On a cache miss that method builds the command
 * with its display text, its name and, for most commands, one keyboard gesture. It then returns
 * the cached entry. WPF matches command bindings to commands by reference, so keeping one object
 * per identifier lets a binding set up for a command react to that same command when it is raised
 * from a menu or a key.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace MultiGameISOCreator.Classes
{
    public static class Commands
    {
        /// <summary>
        /// These identifiers are the cache keys, one for each public command property.
        /// </summary>
        enum CommandId : byte
        {
            Exit, SwitchToCreate, SwitchToExtract, Edit, CancelEdit, AcceptEdit, Extract, 
            RemoveGame, MoveGameUp, MoveGameDown
        }

        /// <summary>
        /// Check-then-create: the switch runs only on the first request for an identifier, and
        /// every call returns the dictionary entry.
        /// </summary>
        private static RoutedUICommand _EnsureCommand(CommandId commandId)
        {
            if (!list.ContainsKey(commandId))
            {
                switch (commandId)
                {
                    case CommandId.Exit:
                        // The variable declared in this first case is reused by the later cases,
                        // because all switch sections share one scope; each case assigns a fresh
                        // collection before using it.
                        InputGestureCollection coll = new InputGestureCollection();
                        coll.Add(new KeyGesture(Key.X, ModifierKeys.Control, "Ctrl+X"));
                        list[commandId] = new RoutedUICommand("Exit", "Exit", typeof(Commands), coll);
                        break;
                    case CommandId.SwitchToCreate:
                        coll = new InputGestureCollection();
                        coll.Add(new KeyGesture(Key.C, ModifierKeys.Alt, "Alt+C"));
                        list[commandId] = new RoutedUICommand("Create MultiGame ISO", "SwitchToCreate", typeof(Commands), coll);
                        break;
                    case CommandId.SwitchToExtract:
                        coll = new InputGestureCollection();
                        coll.Add(new KeyGesture(Key.E, ModifierKeys.Alt, "Alt+E"));
                        list[commandId] = new RoutedUICommand("Extract Game from MultiGame ISO", "SwitchToExtract", typeof(Commands), coll);
                        break;
                    case CommandId.Edit:
                        coll = new InputGestureCollection();
                        // Edit and Extract both carry F2, so a key press reaches whichever of the
                        // two has a command binding along the focused element's route.
                        coll.Add(new KeyGesture(Key.F2, ModifierKeys.None, "F2"));
                        list[commandId] = new RoutedUICommand("Edit", "Edit", typeof(Commands), coll);
                        break;
                    case CommandId.CancelEdit:
                        coll = new InputGestureCollection();
                        coll.Add(new KeyGesture(Key.Escape, ModifierKeys.None, "Escape"));
                        list[commandId] = new RoutedUICommand("Cancel Edit", "CancelEdit", typeof(Commands), coll);
                        break;
                    case CommandId.AcceptEdit:
                        coll = new InputGestureCollection();
                        // Key.Return and Key.Enter are the same WPF key value; the string only
                        // sets the text shown for the gesture.
                        coll.Add(new KeyGesture(Key.Return, ModifierKeys.None, "Enter"));
                        list[commandId] = new RoutedUICommand("Accept Edit", "AcceptEdit", typeof(Commands), coll);
                        break;
                    case CommandId.Extract:
                        coll = new InputGestureCollection();
                        coll.Add(new KeyGesture(Key.F2, ModifierKeys.None, "F2"));
                        list[commandId] = new RoutedUICommand("Extract Game", "Extract", typeof(Commands), coll);
                        break;
                    case CommandId.RemoveGame:
                        coll = new InputGestureCollection();
                        coll.Add(new KeyGesture(Key.Delete, ModifierKeys.None, "Del"));
                        list[commandId] = new RoutedUICommand("Remove Game", "RemoveGame", typeof(Commands), coll);
                        break;
                    // The move commands are created without any input gesture and can only be
                    // invoked through UI elements bound to them.
                    case CommandId.MoveGameUp:
                        list[commandId] = new RoutedUICommand("Move Game up", "MoveGameUp", typeof(Commands));
                        break;
                    case CommandId.MoveGameDown:
                        list[commandId] = new RoutedUICommand("Move Game down", "MoveGameDown", typeof(Commands));
                        break;
                }
            }
            // Every CommandId value has a case above, so this lookup succeeds. If an enum value
            // were added without a case, this indexer would throw KeyNotFoundException.
            return list[commandId];
        }

        /// <summary>
        /// Static field initializers run before any static member is used, so the cache exists even
        /// though it is declared after the method that reads it.
        /// </summary>
        private static Dictionary<CommandId, RoutedUICommand> list = new Dictionary<CommandId, RoutedUICommand>();

        /// <summary>
        /// Each property below is a thin accessor, so repeated reads of, for example, Commands.Exit
        /// return the one cached RoutedUICommand.
        /// </summary>
        public static RoutedUICommand Exit
        {
            get { return _EnsureCommand(CommandId.Exit); }
        }

        public static RoutedUICommand SwitchToCreate
        {
            get { return _EnsureCommand(CommandId.SwitchToCreate); }
        }

        public static RoutedUICommand SwitchToExtract
        {
            get { return _EnsureCommand(CommandId.SwitchToExtract); }
        }

        public static RoutedUICommand Edit
        {
            get { return _EnsureCommand(CommandId.Edit); }
        }

        public static RoutedUICommand CancelEdit
        {
            get { return _EnsureCommand(CommandId.CancelEdit); }
        }

        public static RoutedUICommand AcceptEdit
        {
            get { return _EnsureCommand(CommandId.AcceptEdit); }
        }

        public static RoutedUICommand Extract
        {
            get { return _EnsureCommand(CommandId.Extract); }
        }

        public static RoutedUICommand RemoveGame
        {
            get { return _EnsureCommand(CommandId.RemoveGame); }
        }

        public static RoutedUICommand MoveGameUp
        {
            get { return _EnsureCommand(CommandId.MoveGameUp); }
        }

        public static RoutedUICommand MoveGameDown
        {
            get { return _EnsureCommand(CommandId.MoveGameDown); }
        }
    }
}
