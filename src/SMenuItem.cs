/*
 * Represents one menu entry with display text, a disabled flag and handlers to run when it is
 * chosen; CreateNew builds an entry, and Execute plays the menu select sound and then invokes the
 * handlers.
 */
namespace ZenleMex
{
    class SMenuItem
    {
        public delegate void ExecuteEventHandler();

        public event ExecuteEventHandler ExecuteEvent;
        
        public string Text;
        public bool Disabled;

        public void Execute()
        {
            // A disabled item, or one created with a null handler, does nothing here, not even the
            // select sound.
            if (!Disabled)
            {
                if (ExecuteEvent != null)
                {
                    Sounds.MenuSelect.Play();
                    ExecuteEvent();
                }
            }
        }

        public static SMenuItem CreateNew(string Text, ExecuteEventHandler ExecuteMethod, bool Disabled)
        {
            SMenuItem MenuItem = new SMenuItem();
            MenuItem.Text = Text;
            MenuItem.Disabled = Disabled;

            if (ExecuteMethod != null)
            {
                MenuItem.ExecuteEvent += ExecuteMethod;
            }
            
            return MenuItem;
        }
    }
}
