/*
 * Edits a copy of an examination record. EditPatient copies the given fields into fresh
 * fixed-width arrays, and the text boxes and birth-date picker show them. OK writes the boxes back
 * into the copy, which the caller reads through Investigation. Cancel leaves both the copy and the
 * original unchanged.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Данные пациента и обследования. Каждое поле ограничено шириной своего массива в
    /// OxyInvInfo.
    /// </summary>
    internal class PatientEditDlg : Form
    {
        private OxyInvInfo investigation = new OxyInvInfo("");
        private TableLayoutPanel table;
        private DateTimePicker patBornPicker;
        private TextBox[] boxes;
        private Button buttonOK;
        private Button buttonCancel;

        private static readonly string[] captions = new string[] {
            "Ф.И.О.", "Пол", "Полис", "Адрес", "Телефон", "Место работы", "Паспорт", "Направление",
            "Документ о болезни", "Профессия", "Район", "Шифр", "Название обследования", "Возраст",
            "Диагноз", "Комментарий", "Врач" };

        public PatientEditDlg()
        {
            this.InitializeComponent();
            investigation.InvDateTime = DateTime.Now;
            fillControls();
        }

        /// <summary>
        /// Поля в порядке подписей captions.
        /// </summary>
        private char[][] fields(OxyInvInfo inv)
        {
            return new char[][] { inv.PatName, inv.PatGender, inv.PatSertif, inv.PatAddress, inv.PatPhone,
                inv.PatJob, inv.PatPassport, inv.InvAssignment, inv.DiseaseDoc, inv.PatProfession,
                inv.PatArea, inv.InvShifr, inv.InvName, inv.InvPatAge, inv.Disease, inv.Comments, inv.Doctor };
        }

        /// <summary>
        /// Each box's MaxLength is the width of its array. The birth-date row is inserted after the
        /// first field, which is why the table height counts captions.Length + 1 rows of 27 pixels.
        /// </summary>
        private void InitializeComponent()
        {
            this.table = new TableLayoutPanel();
            this.patBornPicker = new DateTimePicker();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.boxes = new TextBox[captions.Length];
            base.SuspendLayout();
            this.table.ColumnCount = 2;
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            this.table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 300F));
            this.table.Location = new Point(8, 8);
            this.table.Name = "table";
            this.table.Size = new Size(460, 27 * (captions.Length + 1));
            char[][] widths = fields(investigation);
            for (int i = 0; i < captions.Length; i++)
            {
                this.boxes[i] = new TextBox();
                this.boxes[i].MaxLength = widths[i].Length;
                this.boxes[i].Width = 290;
                this.table.Controls.Add(new Label() { Text = captions[i], AutoSize = true, Anchor = AnchorStyles.Left });
                this.table.Controls.Add(this.boxes[i]);
                if (i == 0)
                {
                    this.table.Controls.Add(new Label() { Text = "Дата рождения", AutoSize = true, Anchor = AnchorStyles.Left });
                    this.table.Controls.Add(this.patBornPicker);
                }
            }
            this.patBornPicker.Format = DateTimePickerFormat.Short;
            this.patBornPicker.Name = "patBornPicker";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(312, this.table.Bottom + 8);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(393, this.table.Bottom + 8);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(476, this.buttonOK.Bottom + 8);
            base.Controls.Add(this.table);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "PatientEditDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Данные пациента";
            base.ResumeLayout(false);
        }

        internal OxyInvInfo Investigation
        {
            get { return investigation; }
        }

        internal void EditPatient(OxyInvInfo inv)
        {
            investigation = new OxyInvInfo("");
            investigation.InvDateTime = inv.InvDateTime;
            investigation.PatBorn = inv.PatBorn;
            char[][] from = fields(inv);
            char[][] to = fields(investigation);
            for (int i = 0; i < from.Length; i++)
            {
                // Copies at most the target width, so a longer source field is cut off rather than
                // overflowing.
                Array.Copy(from[i], to[i], Math.Min(from[i].Length, to[i].Length));
            }
            fillControls();
        }

        private void fillControls()
        {
            char[][] values = fields(investigation);
            for (int i = 0; i < values.Length; i++)
            {
                boxes[i].Text = Win32.CharArrayToString(values[i], false);
            }
            // A birth date not later than the picker's MinDate, such as DateTime.MinValue, is not
            // shown, and the picker keeps its current date.
            if (investigation.PatBorn > patBornPicker.MinDate)
            {
                patBornPicker.Value = investigation.PatBorn;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            char[][] values = fields(investigation);
            for (int i = 0; i < values.Length; i++)
            {
                // The array is cleared first so a shorter new text leaves no characters of the old
                // one. Text longer than the array is cut to its width.
                Win32.ClearString(values[i]);
                boxes[i].Text.CopyTo(0, values[i], 0, Math.Min(boxes[i].Text.Length, values[i].Length));
            }
            investigation.PatBorn = patBornPicker.Value.Date;
        }
    }
}
