// Stand-in for the phone's touch screen, keyboard and back button: reads commands from stdin, does on the UI thread
// what Android does for each, waits until the app has settled and prints the screen again.
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PriroBex.Droid
{
    public static class Commands
    {
        const string Help = "commands: tap N, type N text, toggle N, pick N index, date N yyyy-MM-dd, back, menu, answer <choice>, wait [seconds], quit";

        public static void Run()
        {
            Console.WriteLine(Help);
            Show();
            string line;
            while ((line = Console.ReadLine()?.Trim()) != null)
            {
                if (line.Length == 0)
                    continue;
                Console.WriteLine("> " + line);
                if (line == "quit")
                    break;
                // wait: the user looks at the screen for a while (2 s unless told) while the app goes on.
                var wait = line.Split(' ');
                if (wait[0] == "wait")
                {
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait.Length > 1 && double.TryParse(wait[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) ? seconds : 2));
                    Show();
                    continue;
                }
                var error = Host.Invoke(() => Safely(() => Execute(line)), false);
                if (error != null)
                    Console.WriteLine("? " + error);
                Show();
            }
            if (!Screen.InBackground)
                Host.Invoke(() => { Host.App.SendSleep(); return 0; }, false);
            Host.Settle();
        }

        static void Show()
        {
            for (int round = 1; ; round++)
            {
                Host.Settle();
                var screen = Host.Invoke(() => Safely(Screen.Build));
                if (!screen.Changed || round == 5)
                {
                    Console.Write(screen.Text);
                    return;
                }
            }
        }

        static T Safely<T>(Func<T> func)
        {
            try
            {
                return func();
            }
            catch (Exception e)
            {
                Host.Report(e);
                return default;
            }
        }

        static string Execute(string line)
        {
            var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            var command = words[0].ToLowerInvariant();
            if (Screen.InBackground)
            {
                Screen.InBackground = false;
                Host.App.SendResume();
            }
            if (command == "answer")
                return Answer(line.Substring(words[0].Length).Trim());
            if (command == "back")
                return Back();
            if (Screen.Dialogs.Count > 0)
                return "a dialog is open: answer it, or back";
            if (command == "menu")
            {
                var flyout = Screen.Path().OfType<FlyoutPage>().FirstOrDefault();
                if (flyout == null)
                    return "no menu on this page";
                flyout.IsPresented = !flyout.IsPresented;
                return null;
            }
            if (words.Length < 2 || !int.TryParse(words[1], out int number) || number < 1 || number > Screen.Usables.Count)
                return "unknown command or number; " + Help;
            var usable = Screen.Usables[number - 1];
            var value = words.Length > 2 ? words[2] : "";
            switch (command)
            {
                case "tap": return Tap(usable);
                case "type": return Type(usable.Item, value);
                case "toggle":
                    if (usable.Item is Switch toggle)
                        toggle.IsToggled = !toggle.IsToggled;
                    else if (usable.Item is SwitchCell cell)
                        cell.On = !cell.On;
                    else
                        return "not a switch";
                    return null;
                case "pick":
                    if (!(usable.Item is Picker picker) || !int.TryParse(value, out int index) || index < 0 || index >= picker.Items.Count)
                        return "pick N index: N a picker, index one of its items";
                    picker.SelectedIndex = index;
                    return null;
                case "date":
                    if (!(usable.Item is DatePicker datePicker) || !DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                        return "date N yyyy-MM-dd: N a date picker";
                    datePicker.Date = date;
                    return null;
            }
            return "unknown command; " + Help;
        }

        static string Tap(Usable usable)
        {
            switch (usable.Item)
            {
                case ToolbarItem x: ((IMenuItemController)x).Activate(); break;
                case Action x: x(); break; // a map marker's info window
                case Button x:
                    var button = (IButtonController)x;
                    button.SendPressed();
                    button.SendReleased();
                    button.SendClicked();
                    break;
                case Switch x: x.IsToggled = !x.IsToggled; break;
                case Cell x when usable.List != null:
                    if (usable.Section < 0)
                        ((IListViewController)usable.List).NotifyRowTapped(usable.Row, x);
                    else
                        ((IListViewController)usable.List).NotifyRowTapped(usable.Section, usable.Row, x);
                    break;
                case Cell x: usable.Table.Model.RowSelected(usable.Section, usable.Row); break;
                // NControl's renderer turns a touch into TouchesBegan and TouchesEnded.
                case NControl.Abstractions.NControlView x:
                    // The touch lands at the control's centre, while on a phone it lands under the
                    // finger, so a control that reacts to where it is touched only ever sees its
                    // middle.
                    var touch = new[] { new NGraphics.Point(x.Width / 2, x.Height / 2) };
                    x.TouchesBegan(touch);
                    x.TouchesEnded(touch);
                    break;
                case View x when x.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    foreach (var tap in x.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
                        tap.SendTapped(x);
                    break;
                default: return "use type, pick or date for this one";
            }
            return null;
        }

        // Typing focuses the field, sets its text and finishes with the keyboard's Done/Search key.
        static string Type(object item, string text)
        {
            switch (item)
            {
                case EntryCell x:
                    // The whole text is set in one assignment, so one TextChanged arrives, while a
                    // phone's keyboard changes the text as the user types.
                    x.Text = text;
                    x.SendCompleted();
                    return null;
                case InputView x:
                    x.SetValue(VisualElement.IsFocusedPropertyKey, true);
                    x.Text = text;
                    if (x is SearchBar searchBar)
                        ((ISearchBarController)searchBar).OnSearchButtonPressed();
                    x.SetValue(VisualElement.IsFocusedPropertyKey, false);
                    (x as Entry)?.SendCompleted();
                    (x as Editor)?.SendCompleted();
                    return null;
            }
            return "not a text field";
        }

        static string Back()
        {
            var dialog = Screen.Dialogs.LastOrDefault();
            if (dialog != null)
            {
                Screen.Dialogs.Remove(dialog);
                (dialog as AlertArguments)?.SetResult(false);
                (dialog as ActionSheetArguments)?.SetResult(null);
                (dialog as PromptArguments)?.SetResult(null);
                return null;
            }
            var flyout = Screen.Path().OfType<FlyoutPage>().FirstOrDefault();
            if (flyout != null && flyout.IsPresented)
            {
                flyout.IsPresented = false;
                return null;
            }
            var navigation = Host.App.NavigationProxy;
            if ((navigation.ModalStack.LastOrDefault() ?? Host.App.MainPage)?.SendBackButtonPressed() == true)
                return null;
            if (navigation.ModalStack.Count > 0)
                navigation.PopModalAsync();
            else
            {
                Screen.InBackground = true;
                Host.App.SendSleep();
            }
            return null;
        }

        static string Answer(string choice)
        {
            switch (Screen.Dialogs.LastOrDefault())
            {
                case AlertArguments x:
                    var alertChoice = Pick(Screen.AlertChoices(x), choice);
                    if (alertChoice == null)
                        return "answer one of the choices";
                    Screen.Dialogs.Remove(x);
                    x.SetResult(alertChoice == x.Accept);
                    return null;
                case ActionSheetArguments x:
                    var sheetChoice = Pick(Screen.SheetChoices(x), choice);
                    if (sheetChoice == null)
                        return "answer one of the choices";
                    Screen.Dialogs.Remove(x);
                    x.SetResult(sheetChoice);
                    return null;
                case PromptArguments x:
                    Screen.Dialogs.Remove(x);
                    x.SetResult(choice);
                    return null;
            }
            return "no dialog to answer";
        }

        // A choice by its number or its text.
        static string Pick(System.Collections.Generic.List<string> choices, string choice) =>
            int.TryParse(choice, out int n) && n >= 1 && n <= choices.Count
                ? choices[n - 1]
                : choices.FirstOrDefault(c => string.Equals(c, choice, StringComparison.OrdinalIgnoreCase));
    }
}
