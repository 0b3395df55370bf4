/*
 * Keeps a small floating tool window with the latest saturation, pulse and perfusion readings,
 * each with an info line beneath it. During acquisition the Show methods write the readings and
 * set the flags in the shared alarms object, and Run and Stop start and stop that object with the
 * value labels. After an examination, AnalizAll fills the same labels with averages and ranges.
 * The info lines hold either alarm limits or value ranges, whichever was written last.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Плавающая панель «Пульсоксиметр»: текущие пульс, сатурация и ПИ, пределы тревог, итоги
    /// обследования и состояние съёма. Значение вне пределов Config включает тревогу.
    /// </summary>
    internal class ParamPanel : Form
    {
        /// <summary>
        /// Flags set by the Show methods and reset by Clear. Run passes the value labels to this
        /// object.
        /// </summary>
        internal Alarms alarms = new Alarms();
        private OxyMainFrm mainFrm;
        private Label labelTitle;
        private Label labelText;
        private Label labelPulseName;
        private Label labelSaturName;
        private Label labelPIName;
        private Label labelPulse;
        private Label labelSatur;
        private Label labelPI;
        private Label labelPulseInfo;
        private Label labelSaturInfo;
        private Label labelPIInfo;
        /// <summary>
        /// Shown in all three value labels when there is no reading.
        /// </summary>
        private const string noValue = "---";

        internal ParamPanel(OxyMainFrm mainFrm)
        {
            this.mainFrm = mainFrm;
            this.InitializeComponent();
            SetSettingsFromConfig();
            // Clear(true) runs SetSettingsFromConfig again, so the panel starts with dashes and
            // the current alarm limits.
            Clear(true);
        }

        /// <summary>
        /// Rows are laid out in the order saturation, pulse, PI at y = 70 + i * 56, giving 70, 126
        /// and 182. Opacity is Config's percentage scaled to 0..1, so 80 gives 0.8.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.labelText = new Label();
            this.labelPulseName = new Label();
            this.labelSaturName = new Label();
            this.labelPIName = new Label();
            this.labelPulse = new Label();
            this.labelSatur = new Label();
            this.labelPI = new Label();
            this.labelPulseInfo = new Label();
            this.labelSaturInfo = new Label();
            this.labelPIInfo = new Label();
            base.SuspendLayout();
            this.labelTitle.Location = new Point(4, 4);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(232, 18);
            this.labelText.Location = new Point(4, 24);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(232, 40);
            Label[] names = new Label[] { this.labelSaturName, this.labelPulseName, this.labelPIName };
            Label[] values = new Label[] { this.labelSatur, this.labelPulse, this.labelPI };
            Label[] infos = new Label[] { this.labelSaturInfo, this.labelPulseInfo, this.labelPIInfo };
            string[] texts = new string[] { "SpO2, %", "Пульс, уд/мин", "ПИ, %" };
            for (int i = 0; i < 3; i++)
            {
                names[i].Location = new Point(4, 70 + i * 56);
                names[i].Size = new Size(100, 18);
                names[i].Text = texts[i];
                values[i].Font = new Font("Microsoft Sans Serif", 24f, FontStyle.Bold, GraphicsUnit.Point, 204);
                values[i].Location = new Point(104, 66 + i * 56);
                values[i].Size = new Size(132, 40);
                values[i].TextAlign = ContentAlignment.MiddleRight;
                infos[i].Location = new Point(4, 90 + i * 56);
                infos[i].Size = new Size(100, 18);
                infos[i].ForeColor = Color.DimGray;
                base.Controls.Add(names[i]);
                base.Controls.Add(values[i]);
                base.Controls.Add(infos[i]);
            }
            this.labelSatur.ForeColor = Color.Blue;
            this.labelPulse.ForeColor = Color.Blue;
            this.labelPI.ForeColor = Color.Green;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(240, 238);
            base.Controls.Add(this.labelTitle);
            base.Controls.Add(this.labelText);
            base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ParamPanel";
            base.Opacity = Config.OpacityParamPanel / 100.0;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.Manual;
            base.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - 300, 120);
            this.Text = "Пульсоксиметр";
            base.FormClosing += new FormClosingEventHandler(this.ParamPanel_FormClosing);
            base.ResumeLayout(false);
        }

        protected override void SetVisibleCore(bool value)
        {
            // Показанная панель не забирает клавиатуру у главного окна: Пробел, Enter и Esc
            // по-прежнему запускают монитор, запись и стоп.
            bool keepFocus = value && mainFrm.ContainsFocus;
            // ContainsFocus is read before showing, since the newly shown window may take the
            // focus and the check would then fail.
            base.SetVisibleCore(value);
            if (keepFocus)
            {
                mainFrm.Focus();
            }
        }

        private void ParamPanel_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Панель только скрывается; её показывает пункт меню «Панель параметров».
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Only closes requested by the user are cancelled. Other reasons, such as the
                // application shutting down, close the form normally.
                e.Cancel = true;
                Hide();
            }
        }

        internal void ShowCurrentPulse(short value)
        {
            labelPulse.Text = value.ToString();
            // The limits are inclusive: with limits of 50 - 120, a pulse of 120 raises no alarm
            // and 121 does. With the pulse alarm off in Config, the flag is always cleared.
            alarms.pulseAlarm = Config.PulseAlarm && (value < Config.PulseDownAlarm || value > Config.PulseUpAlarm);
            // The sound flag follows the visual one unless NoSoundError is set.
            alarms.soundPulseAlarm = alarms.pulseAlarm && !Config.NoSoundError;
        }

        internal void ShowCurrentSatur(short value)
        {
            labelSatur.Text = value.ToString();
            alarms.saturAlarm = Config.SaturAlarm && (value < Config.SaturDownAlarm || value > Config.SaturUpAlarm);
            alarms.soundSaturAlarm = alarms.saturAlarm && !Config.NoSoundError;
        }

        /// <summary>
        /// ПИ приходит в десятых долях процента: 37 показывается как 3,7.
        /// </summary>
        internal void ShowCurrentPerfusion(short value)
        {
            labelPI.Text = ((float)value * 0.1).ToString("N1");
        }

        internal void SetTexts(string title, bool isBold, Color color, bool isSummary, string text)
        {
            labelTitle.Text = title;
            labelTitle.ForeColor = color;
            // A new font is built from the form's font on every call to switch between bold and
            // regular.
            labelTitle.Font = new Font(Font, isBold ? FontStyle.Bold : FontStyle.Regular);
            labelText.Text = text;
            // Итоги обследования показывают пределы значений, съём - пределы тревог.
            if (!isSummary)
            {
                SetSettingsFromConfig();
            }
        }

        /// <summary>
        /// Значения под курсором графика трендов.
        /// </summary>
        internal void SetValueInTexts(string strSatur, string strPulse, string strPI)
        {
            labelSatur.Text = strSatur;
            labelPulse.Text = strPulse;
            labelPI.Text = strPI;
        }

        /// <summary>
        /// Средние значения трендов обследования и их пределы (мин - макс).
        /// </summary>
        internal void AnalizAll(Document doc)
        {
            // With no trends the labels keep what they showed, and the averages below never divide
            // by zero.
            if (doc.Trends.Count == 0)
            {
                return;
            }
            int[] sum = new int[3];
            // Minimums start at int.MaxValue so the first trend replaces them.
            int[] min = new int[] { int.MaxValue, int.MaxValue, int.MaxValue };
            int[] max = new int[3];
            foreach (OxyTrend trend in doc.Trends)
            {
                int[] v = new int[] { trend.SaturValue, trend.PulseValue, trend.PIValue };
                for (int i = 0; i < 3; i++)
                {
                    sum[i] += v[i];
                    min[i] = Math.Min(min[i], v[i]);
                    max[i] = Math.Max(max[i], v[i]);
                }
            }
            int n = doc.Trends.Count;
            // Integer division truncates, so saturations of 95 and 96 average to 95. The PI
            // average stays fractional: PI values of 30 and 44 give 37, shown as 3.7.
            labelSatur.Text = (sum[0] / n).ToString();
            labelPulse.Text = (sum[1] / n).ToString();
            labelPI.Text = ((float)sum[2] / n * 0.1).ToString("N1");
            labelSaturInfo.Text = min[0] + " - " + max[0];
            labelPulseInfo.Text = min[1] + " - " + max[1];
            labelPIInfo.Text = (min[2] * 0.1).ToString("N1") + " - " + (max[2] * 0.1).ToString("N1");
        }

        internal void SetSettingsFromConfig()
        {
            // An alarm switched off in Config leaves its info line empty. The PI line is always
            // cleared, and opacity is reapplied so a changed setting takes effect at once.
            labelSaturInfo.Text = Config.SaturAlarm ? Config.SaturDownAlarm + " - " + Config.SaturUpAlarm : "";
            labelPulseInfo.Text = Config.PulseAlarm ? Config.PulseDownAlarm + " - " + Config.PulseUpAlarm : "";
            labelPIInfo.Text = "";
            base.Opacity = Config.OpacityParamPanel / 100.0;
        }

        internal void Run()
        {
            alarms.Run(labelPulse, labelSatur);
        }

        internal void Stop()
        {
            alarms.Stop();
        }

        /// <summary>
        /// Сбрасывает значения и тревоги; с isAll также подписи и пределы.
        /// </summary>
        internal void Clear(bool isAll)
        {
            labelPulse.Text = noValue;
            labelSatur.Text = noValue;
            labelPI.Text = noValue;
            alarms.pulseAlarm = false;
            alarms.saturAlarm = false;
            alarms.soundPulseAlarm = false;
            alarms.soundSaturAlarm = false;
            if (isAll)
            {
                SetSettingsFromConfig();
            }
        }
    }
}
