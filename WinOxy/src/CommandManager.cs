/*
 * Binds named commands to menu items and toolbar buttons. A click on any bound item runs its
 * command's execute handler. While the form of the first watched item is shown, each idle pass
 * runs every command's update handler in registration order. CommandsList gives each added command
 * its manager, which CommandInstanceList.Add needs because it calls Manager.Watch. Enabled set by
 * an update handler reaches the items only after the handler returns, while Checked reaches them
 * at once.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace CommandManagement
{
    /// <summary>
    /// Связывает команды программы с пунктами меню и кнопками панелей инструментов. Щелчок по
    /// любому экземпляру вызывает обработчик выполнения команды; в простое приложения обработчики
    /// обновления задают Enabled и Checked всех экземпляров.
    /// </summary>
    public class CommandManager
    {
        private CommandsList commands;
        /// <summary>
        /// Form of the first item whose toolstrip already sits on a form. It is set once, so items
        /// on other forms add no further Idle subscription.
        /// </summary>
        private Form form;

        public CommandManager()
        {
            commands = new CommandsList(this);
        }

        public CommandsList Commands
        {
            get { return commands; }
        }

        /// <summary>
        /// Обновление идёт, пока показана форма первого экземпляра: до её показа обработчики
        /// обновления могут обращаться к ещё не созданным частям формы.
        /// </summary>
        internal void Watch(ToolStripItem item)
        {
            // An item not yet placed on a toolstrip inside a form is skipped, so a later item can
            // still choose the form.
            if (form != null || item.Owner == null || item.Owner.FindForm() == null)
            {
                return;
            }
            form = item.Owner.FindForm();
            // The handler passed to -= equals the one added, because delegates with the same
            // target and method compare equal, so closing the form really unhooks OnIdle.
            form.Shown += delegate { Application.Idle += new EventHandler(OnIdle); };
            form.FormClosed += delegate { Application.Idle -= new EventHandler(OnIdle); };
        }

        private void OnIdle(object sender, EventArgs e)
        {
            foreach (Command cmd in commands)
            {
                cmd.ProcessUpdates();
            }
        }

        public class CommandsList : IEnumerable
        {
            private CommandManager manager;
            private Hashtable commands = new Hashtable();
            /// <summary>
            /// Keeps registration order, which the Hashtable does not, for enumeration and idle
            /// updates.
            /// </summary>
            private ArrayList order = new ArrayList();

            internal CommandsList(CommandManager manager)
            {
                this.manager = manager;
            }

            public void Add(Command command)
            {
                // This must happen before instances are added, because CommandInstanceList.Add
                // calls Manager.Watch and would throw NullReferenceException on a command that was
                // never added here.
                command.Manager = manager;
                // A duplicate name makes Hashtable.Add throw ArgumentException here, so the
                // command never reaches order, although its Manager is already set.
                commands.Add(command.Name, command);
                order.Add(command);
            }

            public Command this[string name]
            {
                // An unknown name yields null, as the Hashtable indexer does.
                get { return (Command)commands[name]; }
            }

            public IEnumerator GetEnumerator()
            {
                return order.GetEnumerator();
            }
        }
    }

    public class Command
    {
        public delegate void ExecuteHandler(Command cmd);
        public delegate void UpdateHandler(Command cmd);

        private string name;
        private ExecuteHandler executeHandler;
        private UpdateHandler updateHandler;
        private CommandInstanceList instances;
        private bool enabled = true;
        /// <summary>
        /// Marks that Enabled was assigned during the current update pass; ProcessUpdates clears it
        /// before calling the handler.
        /// </summary>
        private bool enabledSet = false;
        private bool check = false;
        internal CommandManager Manager;

        public Command(string name, ExecuteHandler executeHandler, UpdateHandler updateHandler)
        {
            this.name = name;
            this.executeHandler = executeHandler;
            this.updateHandler = updateHandler;
            instances = new CommandInstanceList(this);
        }

        public string Name
        {
            get { return name; }
        }

        public CommandInstanceList CommandInstances
        {
            get { return instances; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                // Only stores the value; items change in ProcessUpdates, and only if this runs
                // inside the update handler.
                enabled = value;
                enabledSet = true;
            }
        }

        public bool Checked
        {
            get { return check; }
            set
            {
                // Applied immediately and on every set, even to an unchanged value. Only
                // ToolStripButton and ToolStripMenuItem instances are touched; other item kinds
                // keep just the stored flag.
                check = value;
                foreach (ToolStripItem item in instances)
                {
                    ToolStripButton button = item as ToolStripButton;
                    if (button != null)
                    {
                        button.Checked = value;
                    }
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        menuItem.Checked = value;
                    }
                }
            }
        }

        public void Execute()
        {
            // With no execute handler, clicks on the items do nothing.
            if (executeHandler != null)
            {
                executeHandler(this);
            }
        }

        /// <summary>
        /// Экземпляры получают Enabled, оставленное обработчиком обновления: обработчик может
        /// задать его несколько раз, а каждое изменение перерисовывает панель пункта, и Mono
        /// снова поднимает Idle, так и не нарисовав окно.
        /// </summary>
        internal void ProcessUpdates()
        {
            enabledSet = false;
            if (updateHandler != null)
            {
                updateHandler(this);
            }
            // If the handler leaves Enabled untouched, the items keep whatever state they had,
            // even when it differs from enabled.
            if (enabledSet)
            {
                foreach (ToolStripItem item in instances)
                {
                    item.Enabled = enabled;
                }
            }
        }

        public class CommandInstanceList : IEnumerable
        {
            private Command command;
            private ArrayList items = new ArrayList();

            internal CommandInstanceList(Command command)
            {
                this.command = command;
            }

            public void Add(params ToolStripItem[] instances)
            {
                foreach (ToolStripItem item in instances)
                {
                    items.Add(item);
                    // Each item gets its own Click subscription, so adding the same item twice
                    // makes one click run Execute twice.
                    item.Click += new EventHandler(OnClick);
                    command.Manager.Watch(item);
                }
            }

            public IEnumerator GetEnumerator()
            {
                return items.GetEnumerator();
            }

            private void OnClick(object sender, EventArgs e)
            {
                command.Execute();
            }
        }
    }
}
