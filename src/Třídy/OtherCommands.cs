/*
 * Holds two static routed UI commands, About and Update, each created once with no text or
 * gestures and shared by all users.
 */
using System.Windows.Input;

namespace Projekt.Třídy
{
    public abstract class OtherCommands
    {
        private static RoutedUICommand about = new RoutedUICommand();
        public static RoutedUICommand About
        {
            get
            {
                return about;
            }
        }

        private static RoutedUICommand update = new RoutedUICommand();
        public static RoutedUICommand Update
        {
            get
            {
                return update;
            }
        }

    }

}
