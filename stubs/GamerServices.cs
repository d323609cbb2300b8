// Stand-in for the Xbox LIVE Guide, sign-in and marketplace of XNA 4.0
// (Microsoft.Xna.Framework.GamerServices), which MonoGame does not serve: only the members that
// src/ calls. Billing answers unpaid: IsTrialMode is true, and only a test's own call may set it.
// A message box prints its title, text and numbered buttons on standard output and reads the
// chosen number from standard input on a background thread; an empty line or the end of input is
// a cancel. No profiles exist here and the store sells nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.Storage { }

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum MessageBoxIcon { None, Error, Warning, Alert }

    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game) : base(game) { }
    }

    public static class Guide
    {
        static volatile bool visible;

        public static bool IsTrialMode { get; internal set; } = true;

        public static bool IsVisible { get { return visible; } }

        public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons,
            int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            // Like the Guide, only one box can be open at a time.
            if (visible)
                throw new InvalidOperationException("The Guide is already visible.");
            List<string> names = new List<string>(buttons);
            visible = true;
            Console.WriteLine(title);
            Console.WriteLine(text);
            for (int i = 0; i < names.Count; i++)
                Console.WriteLine((i + 1) + ". " + names[i]);
            Task<int?> answer = Task.Factory.StartNew(s => ReadChoice(names.Count), state, TaskCreationOptions.LongRunning);
            // The box is closed before the callback runs, so the callback may open the next one.
            answer.ContinueWith(t => { visible = false; if (callback != null) callback(t); });
            return answer;
        }

        static int? ReadChoice(int count)
        {
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "")
            {
                int number;
                if (int.TryParse(line.Trim(), out number) && number >= 1 && number <= count)
                    return number - 1;
                Console.WriteLine("Type a number from 1 to " + count + ", or an empty line to cancel.");
            }
            return null;
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return ((Task<int?>)result).Result;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("Marketplace: the store sells nothing here; the trial stays.");
        }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            Console.WriteLine("Sign-in: no profiles exist here; nobody is signed in.");
        }
    }

    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> SignedIn = new List<SignedInGamer>();

        public static ReadOnlyCollection<SignedInGamer> SignedInGamers { get { return SignedIn.AsReadOnly(); } }
    }

    public class SignedInGamer : Gamer
    {
        internal SignedInGamer(PlayerIndex playerIndex, bool allowPurchaseContent)
        {
            PlayerIndex = playerIndex;
            Privileges = new GamerPrivileges { AllowPurchaseContent = allowPurchaseContent };
        }

        public PlayerIndex PlayerIndex { get; private set; }

        public GamerPrivileges Privileges { get; private set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }
}
