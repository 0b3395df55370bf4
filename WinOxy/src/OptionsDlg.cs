/*
 * Shows the program settings as a three-page dialog whose checkboxes, lists, number fields and
 * colour buttons are created from the current Config values when the dialog is built. The OK
 * handler copies every control back into Config. Cancel has no handler, so closing that way leaves
 * Config as it was. Layout is driven by the shared row counter: each add helper reads it for its
 * vertical position and then advances it.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Параметры программы: значения Config, которые saveOptions хранит в реестре. Цвета
    /// графиков по умолчанию задаются кнопками.
    /// </summary>
    internal class OptionsDlg : Form
    {
        private OxyMainFrm mainFrm;
        private TabControl tabControl;
        private TabPage pageCommon;
        private TabPage pagePlots;
        private TabPage pageAlarms;
        private CheckBox checkAntiAlyasing, checkXPStyle, checkDragAndDrop, checkMasterWindows, checkSaveTrends,
            checkSaveOxyData, checkIsolineCorrection, checkShowKConst, checkShowIKConst, checkShowKVar, checkShowIKVar,
            checkOverlayPlots, checkClippingPlots, checkShowTrendsLabel, checkSyncAlarms, checkSaturAlarm,
            checkPulseAlarm, checkNoSoundError;
        private ComboBox comboParamPanelShow, comboPerfusionPanelShow, comboViewMode, comboGain, comboSpeed,
            comboPulseViewType, comboSaturViewType;
        private NumericUpDown numOpacity, numIsolineInterval, numSantimetr, numSaturUp, numSaturDown, numPulseUp, numPulseDown;
        private Button[] colorButtons;
        private Button buttonOK;
        private Button buttonCancel;
        private ColorDialog colorDialog;
        /// <summary>
        /// Index of the next layout row on the page being filled. Each row is 26 pixels tall, and
        /// InitializeComponent resets it to 0 before starting each page.
        /// </summary>
        private int row;

        public OptionsDlg(OxyMainFrm mainFrm)
        {
            this.mainFrm = mainFrm;
            this.InitializeComponent();
        }

        private CheckBox addCheck(TabPage page, string text, bool value)
        {
            // Places the box at y = 10 + row * 26 and then advances row, so the fourth item on a
            // page (row 3) lands at y = 88.
            CheckBox check = new CheckBox() { Text = text, Checked = value, Location = new Point(12, 10 + row++ * 26), Size = new Size(380, 22) };
            page.Controls.Add(check);
            return check;
        }

        private ComboBox addCombo(TabPage page, string text, int index, params string[] items)
        {
            // The label is placed at the current row before the combo's own placement increments
            // it, so both share one line. The label sits 4 pixels lower to line up with the box
            // text.
            page.Controls.Add(new Label() { Text = text, Location = new Point(12, 14 + row * 26), Size = new Size(220, 20) });
            ComboBox combo = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(236, 10 + row++ * 26), Size = new Size(156, 21) };
            combo.Items.AddRange(items);
            // The index comes straight from Config and must lie within the items just added, since
            // setting SelectedIndex out of range throws ArgumentOutOfRangeException.
            combo.SelectedIndex = index;
            page.Controls.Add(combo);
            return combo;
        }

        private NumericUpDown addNumber(TabPage page, string text, int value, int min, int max)
        {
            page.Controls.Add(new Label() { Text = text, Location = new Point(12, 14 + row * 26), Size = new Size(220, 20) });
            NumericUpDown num = new NumericUpDown() { Minimum = min, Maximum = max, Location = new Point(236, 10 + row++ * 26), Size = new Size(80, 21) };
            // Clamps the stored value into range before assigning it, because NumericUpDown throws
            // on a value outside Minimum and Maximum. A stored opacity of 10 shown with the
            // 20..100 range becomes 20.
            num.Value = Math.Max(min, Math.Min(max, value));
            page.Controls.Add(num);
            return num;
        }

        /// <summary>
        /// The colour buttons go on the row after the last plot item without advancing row, and
        /// pagePlots scrolls so they stay reachable. ViewMode is stored starting from 1 while list
        /// indices start at 0, hence the shift by one here and back in buttonOK_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl = new TabControl();
            this.pageCommon = new TabPage("Общие");
            this.pagePlots = new TabPage("Графики");
            this.pageAlarms = new TabPage("Тревоги");
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.colorDialog = new ColorDialog();
            base.SuspendLayout();
            string[] panelShow = new string[] { "Всегда", "При съёме данных", "При съёме и из базы данных", "Вручную" };
            row = 0;
            this.checkMasterWindows = addCheck(pageCommon, "Показывать списки действий", Config.MasterWindows);
            this.checkXPStyle = addCheck(pageCommon, "Стиль панелей инструментов Office", Config.XPStyle);
            this.checkDragAndDrop = addCheck(pageCommon, "Перемещение панелей и кнопок", Config.DragAndDrop);
            this.checkSaveTrends = addCheck(pageCommon, "Сохранять тренды", Config.SaveTrends);
            this.checkSaveOxyData = addCheck(pageCommon, "Сохранять пульсоксиграмму", Config.SaveOxyData);
            this.comboParamPanelShow = addCombo(pageCommon, "Панель параметров", Config.ParamPanelShow, panelShow);
            this.comboPerfusionPanelShow = addCombo(pageCommon, "Панель ПИ", Config.PerfusionPanelShow, "Для новых обследований и трендов", "Всегда", "Не показывать");
            this.numOpacity = addNumber(pageCommon, "Непрозрачность панели, %", Config.OpacityParamPanel, 20, 100);
            row = 0;
            this.checkAntiAlyasing = addCheck(pagePlots, "Сглаживание линий", Config.AntiAlyasing);
            this.checkIsolineCorrection = addCheck(pagePlots, "Коррекция изолинии", Config.IsolineCorrection);
            this.numIsolineInterval = addNumber(pagePlots, "Интервал коррекции, отсчётов", Config.IsolineCorrectionInterval, 10, 3000);
            this.numSantimetr = addNumber(pagePlots, "Точек экрана в сантиметре", Config.Santimetr, 10, 100);
            this.checkShowKConst = addCheck(pagePlots, Properties.Resources.stringKConst, Config.ShowKConstCnannel);
            this.checkShowIKConst = addCheck(pagePlots, Properties.Resources.stringIKConst, Config.ShowIKConstCnannel);
            this.checkShowKVar = addCheck(pagePlots, Properties.Resources.stringKVar, Config.ShowKVarCnannel);
            this.checkShowIKVar = addCheck(pagePlots, Properties.Resources.stringIKVar, Config.ShowIKVarCnannel);
            this.checkOverlayPlots = addCheck(pagePlots, "Наложение каналов", Config.OverlayPlots);
            this.checkClippingPlots = addCheck(pagePlots, "Ограничивать каналы своей полосой", Config.ClippingPlots);
            this.checkShowTrendsLabel = addCheck(pagePlots, "Метки пульса на пульсоксиграмме", Config.ShowTrendsLabel);
            this.comboViewMode = addCombo(pagePlots, "Конфигурация окон", Config.ViewMode - 1, "1", "2", "3", "4", "5", "6");
            this.comboGain = addCombo(pagePlots, "Усиление", Config.GainCode, "Автомасштаб", "500%", "250%", "200%", "150%", "100%", "75%", "50%", "25%");
            this.comboSpeed = addCombo(pagePlots, "Скорость", Config.SpeedCode, "25 мм/сек", "50 мм/сек", "100 мм/сек", "200 мм/сек");
            this.comboPulseViewType = addCombo(pagePlots, "Вид тренда пульса", Config.PulseViewType, "Огибающая", "Тренд");
            this.comboSaturViewType = addCombo(pagePlots, "Вид тренда сатурации", Config.SaturViewType, "Огибающая", "Тренд");
            int[] colors = new int[] { Config.KConstCnannelColor, Config.IKConstCnannelColor, Config.KVarCnannelColor,
                Config.IKVarCnannelColor, Config.PulseColor, Config.SaturColor };
            this.colorButtons = new Button[colors.Length];
            for (int i = 0; i < colors.Length; i++)
            {
                this.colorButtons[i] = new Button() { BackColor = Color.FromArgb(colors[i]), Location = new Point(12 + i * 64, 10 + row * 26), Size = new Size(58, 23) };
                this.colorButtons[i].Click += new EventHandler(this.colorButton_Click);
                pagePlots.Controls.Add(this.colorButtons[i]);
            }
            row = 0;
            this.checkSyncAlarms = addCheck(pageAlarms, "Пределы тревог из прибора", Config.SyncAlarms);
            this.checkSaturAlarm = addCheck(pageAlarms, "Тревога по сатурации", Config.SaturAlarm);
            this.numSaturDown = addNumber(pageAlarms, "Нижний предел SpO2, %", Config.SaturDownAlarm, 0, 100);
            this.numSaturUp = addNumber(pageAlarms, "Верхний предел SpO2, %", Config.SaturUpAlarm, 0, 100);
            this.checkPulseAlarm = addCheck(pageAlarms, "Тревога по пульсу", Config.PulseAlarm);
            this.numPulseDown = addNumber(pageAlarms, "Нижний предел пульса, уд/мин", Config.PulseDownAlarm, 0, 255);
            this.numPulseUp = addNumber(pageAlarms, "Верхний предел пульса, уд/мин", Config.PulseUpAlarm, 0, 255);
            this.checkNoSoundError = addCheck(pageAlarms, "Без звука", Config.NoSoundError);
            this.pagePlots.AutoScroll = true;
            this.tabControl.Controls.Add(this.pageCommon);
            this.tabControl.Controls.Add(this.pagePlots);
            this.tabControl.Controls.Add(this.pageAlarms);
            this.tabControl.Location = new Point(8, 8);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new Size(412, 470);
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(264, 486);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(345, 486);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(428, 518);
            base.Controls.Add(this.tabControl);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "OptionsDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Параметры";
            base.ResumeLayout(false);
        }

        private void colorButton_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            colorDialog.Color = button.BackColor;
            // The shared colour dialog starts at the button's colour, and the button changes only
            // when the user confirms.
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                button.BackColor = colorDialog.Color;
            }
        }

        /// <summary>
        /// Runs before the form closes with DialogResult.OK and writes every control into Config at
        /// once. Colour buttons are read by index, so their order must match the colors array built
        /// in InitializeComponent.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            Config.MasterWindows = checkMasterWindows.Checked;
            Config.XPStyle = checkXPStyle.Checked;
            Config.DragAndDrop = checkDragAndDrop.Checked;
            Config.SaveTrends = checkSaveTrends.Checked;
            Config.SaveOxyData = checkSaveOxyData.Checked;
            Config.ParamPanelShow = comboParamPanelShow.SelectedIndex;
            Config.PerfusionPanelShow = comboPerfusionPanelShow.SelectedIndex;
            Config.OpacityParamPanel = (int)numOpacity.Value;
            Config.AntiAlyasing = checkAntiAlyasing.Checked;
            Config.IsolineCorrection = checkIsolineCorrection.Checked;
            Config.IsolineCorrectionInterval = (int)numIsolineInterval.Value;
            Config.Santimetr = (int)numSantimetr.Value;
            Config.ShowKConstCnannel = checkShowKConst.Checked;
            Config.ShowIKConstCnannel = checkShowIKConst.Checked;
            Config.ShowKVarCnannel = checkShowKVar.Checked;
            Config.ShowIKVarCnannel = checkShowIKVar.Checked;
            Config.OverlayPlots = checkOverlayPlots.Checked;
            Config.ClippingPlots = checkClippingPlots.Checked;
            Config.ShowTrendsLabel = checkShowTrendsLabel.Checked;
            Config.ViewMode = comboViewMode.SelectedIndex + 1;
            Config.GainCode = comboGain.SelectedIndex;
            Config.SpeedCode = comboSpeed.SelectedIndex;
            Config.PulseViewType = comboPulseViewType.SelectedIndex;
            Config.SaturViewType = comboSaturViewType.SelectedIndex;
            Config.KConstCnannelColor = colorButtons[0].BackColor.ToArgb();
            Config.IKConstCnannelColor = colorButtons[1].BackColor.ToArgb();
            Config.KVarCnannelColor = colorButtons[2].BackColor.ToArgb();
            Config.IKVarCnannelColor = colorButtons[3].BackColor.ToArgb();
            Config.PulseColor = colorButtons[4].BackColor.ToArgb();
            Config.SaturColor = colorButtons[5].BackColor.ToArgb();
            Config.SyncAlarms = checkSyncAlarms.Checked;
            Config.SaturAlarm = checkSaturAlarm.Checked;
            Config.SaturDownAlarm = (int)numSaturDown.Value;
            Config.SaturUpAlarm = (int)numSaturUp.Value;
            Config.PulseAlarm = checkPulseAlarm.Checked;
            Config.PulseDownAlarm = (int)numPulseDown.Value;
            Config.PulseUpAlarm = (int)numPulseUp.Value;
            Config.NoSoundError = checkNoSoundError.Checked;
        }
    }
}
