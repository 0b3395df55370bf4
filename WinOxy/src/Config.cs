using System.Drawing;
using Microsoft.Win32;
using System.Xml.Serialization;

using System.Windows.Forms;

namespace WinOxy
{
    /// <summary>
    /// Глобальный класс с файлом конфигурации
    /// </summary>
    static class Config
    {
        #region Информация о датчиках
        /// <summary>
        /// Количество каналов оксиметра
        /// </summary>
        public const int CHANNELS = 4;
        /// <summary>
        /// Максимальное значение, регистрируемое оксиметром
        /// </summary>
        public const short MAX_VALUE = 4095;
        /// <summary>
        /// Среднее значение, которое может прислать датчик
        /// </summary>
        public const short CENTER_VALUE = 2048;
        /// <summary>
        /// минимально допустимое значение, которое может прислать датчик
        /// </summary>
        public const short MIN_VALUE = 0;
        #endregion

        #region Глобальные переменные
        /// <summary>
        /// Частота кадров датчика в секунду
        /// </summary>
        public static int SamplingRate = 100;
        /// <summary>
        /// Текущий юсб порт
        /// </summary>
        public static string CurrentPort = "";

        /// <summary>
        /// Размер монитора
        /// </summary>
        public static int MonitorSize = 3;
        /// <summary>
        /// Границы дисплея
        /// </summary>
        public static int Santimetr = 30;

        /// <summary>
        /// Режим запуска мониторинга при включении прибора
        /// </summary>
        public static int ViewMode = 2;
        /// <summary>
        /// Сглаживание
        /// </summary>
        public static bool AntiAlyasing = true;
        /// <summary>
        /// Дизайн форм приложения
        /// </summary>
        public static bool XPStyle = true;
        /// <summary>
        /// Перетаскивать график мышью
        /// </summary>
        public static bool DragAndDrop = true;
        /// <summary>
        /// подгонять дочернии формы под главную?
        /// </summary>
        public static bool MasterWindows = true;

        /// <summary>
        /// режим отображения панели параметров:
        /// 0 - Свернуть и не показыватть
        /// 1 - Свернуть, но показывать при наведении мыши
        /// 2 - Развернуть
        /// </summary>
        public static int ParamPanelShow = 2;
        /// <summary>
        /// показывать перфузионный индекс?
        /// 0 - Не показывать
        /// 1 - Показывать при наведении мыши
        /// 2 - Показывать
        /// </summary>
        public static int PerfusionPanelShow = 2;
        /// <summary>
        /// прозрачность панели параметров
        /// 0 - Полностью прозрачная
        /// 100 - Полностью непрозрачная
        /// </summary>
        public static int OpacityParamPanel = 90;

        /// <summary>
        /// Сохранять трэнды?
        /// </summary>
        public static bool SaveTrends = true;
        /// <summary>
        /// Сохранять данные датчика в файл?
        /// </summary>
        public static bool SaveOxyData = true;

        /// <summary>
        /// Автоматически корректировать изолинию?
        /// </summary>
        public static bool IsolineCorrection = true;
        /// <summary>
        /// Интервал в графиках, где анализируются шумы
        /// </summary>
        public static int IsolineCorrectionInterval = 300;

        /// <summary>
        /// показывать постоянный канал KConst
        /// </summary>
        public static bool ShowKConstCnannel = false;
        /// <summary>
        /// Показывать инвертиролванный постоянный канал IKConst
        /// </summary>
        public static bool ShowIKConstCnannel = false;
        /// <summary>
        /// Показывать переменный канал KVar
        /// </summary>
        public static bool ShowKVarCnannel = false;
        /// <summary>
        /// Показывать инвертированный переменный канал IKVar
        /// </summary>
        public static bool ShowIKVarCnannel = true;
        /// <summary>
        /// Цвет постоянного канала KConst
        /// </summary>
        public static int KConstCnannelColor = System.Drawing.Color.Purple.ToArgb();
        /// <summary>
        /// Цвет инвернтированного постоянного канала IKConst
        /// </summary>
        public static int IKConstCnannelColor = System.Drawing.Color.Blue.ToArgb();
        /// <summary>
        /// Цвет переменного канала KVar
        /// </summary>
        public static int KVarCnannelColor = System.Drawing.Color.Green.ToArgb();
        /// <summary>
        /// Цвет инвертированного переменного канала
        /// </summary>
        public static int IKVarCnannelColor = System.Drawing.Color.Red.ToArgb();

        /// <summary>
        /// Цвет графика пульса
        /// </summary>
        public static int PulseColor = System.Drawing.Color.Blue.ToArgb();
        /// <summary>
        /// Тип графика пульса
        /// 0 - Дискретный
        /// 1 - Непрерывный
        /// </summary>
        public static int PulseViewType = 0;
        /// <summary>
        /// Цвет графика сатурации
        /// </summary>
        public static int SaturColor = System.Drawing.Color.Blue.ToArgb();
        /// <summary>
        /// Тип графика Сатурации
        /// 0 - Дискретный
        /// 1 - Непрерывный
        /// </summary>
        public static int SaturViewType = 0;
        /// <summary>
        /// Цвет графика перфузионного индекса
        /// </summary>
        public static int PIColor = System.Drawing.Color.Green.ToArgb();
        /// <summary>
        /// Тип графика Перфузионного индекса
        /// 0 - Дискретный
        /// 1 - Непрерывный
        /// </summary>
        public static int PIViewType = 1;
        
        /// <summary>
        /// Отображать графики друг под другом?
        /// </summary>
        public static bool OverlayPlots = false;
        /// <summary>
        /// Если графики располагаются друг под другом, то отображать пики?
        /// </summary>
        public static bool ClippingPlots = false;
        /// <summary>
        /// Показывать цифровое дублирование трэнда пульса, сатурации и перфузионного индекса?
        /// </summary>
        public static bool ShowTrendsLabel = false;

        /// <summary>
        /// Усиление на графах
        /// 0 - автоматическое усиление
        /// 1 - от 500%
        /// 2 - от 250%
        /// 3 - от 200%
        /// 4 - от 150%
        /// 5 - от 100%
        /// 6 - от 75%
        /// 7 - от 50%
        /// 8 - от 25%
        /// </summary>
        public static int GainCode = (int)OxyPlotGain.Gain100;
        /// <summary>
        /// Скорость отображения графиков
        /// 0 - 25 мм/c
        /// 1 - 50 мм/c
        /// 2 - 100 мм/c
        /// 3 - 200 мм/c
        /// </summary>
        public static int SpeedCode = (int)OxyPlotSpeed.Speed50;

        /// <summary>
        /// Показывать тревоги сатурации?
        /// </summary>
        public static bool SaturAlarm = true;
        /// <summary>
        /// Верхняя граница сатурации.
        /// При достижении, прибор будет подавать тревогу
        /// </summary>
        public static int SaturUpAlarm = 99;
        /// <summary>
        /// Нижняя граница сатурации.
        /// При достижении, прибор будет подавать тревогу
        /// </summary>
        public static int SaturDownAlarm = 85;
        /// <summary>
        /// Показывать тревоги пульса?
        /// </summary>
        public static bool PulseAlarm = true;
        /// <summary>
        /// Верхняя граница пульса.
        /// При достижении, прибор будет подавать тревогу
        /// </summary>
        public static int PulseUpAlarm = 120;
        /// <summary>
        /// Нижняя граница пульса.
        /// При достижении, прибор будет подавать тревогу
        /// </summary>
        public static int PulseDownAlarm = 40;
        /// <summary>
        /// Синхронизировать тревоги по графику?
        /// </summary>
        public static bool SyncAlarms = true;
        /// <summary>
        /// Вырубить все оповещения звуком?
        /// </summary>
        public static bool NoSoundError = false;

        #endregion

        #region Информация об устройствах оксиметра в памяти компьютера
        /// <summary>
        /// Static flag, false by default. Nothing shown in this file sets or reads it.
        /// </summary>
        public static bool IsFindingDevices = false;
        #endregion

        #region Переменные состояний программы
        /// <summary>
        /// Состояние записи данных
        /// </summary>
        public static RecordStatus Status = RecordStatus.Suppression;
        #endregion

        #region Перечисления
        /// <summary>
        /// Состояние записи данных
        /// </summary>
        public enum RecordStatus
        {
            /// <summary>
            /// подавление, режим перед запуском программы
            /// </summary>
            Suppression = -10,
            /// <summary>
            /// запись остановлена
            /// </summary>
            Stop = 0,
            /// <summary>
            /// Мониторинг
            /// </summary>
            Monitor = 1,
            /// <summary>
            /// или пауза в записи, если в трэнд записано больше 1 пациента
            /// или режим ожидания
            /// </summary>
            Pause = 2,
            /// <summary>
            /// запись активирована
            /// </summary>
            Record = 4,
        }

        /// <summary>
        /// The numeric values, not the names, are what Config.GainCode holds, because it is
        /// assigned through an (int) cast. They follow the 0–8 list in the GainCode comment, with 0
        /// meaning automatic gain. Renumbering a member changes what an existing GainCode value
        /// selects.
        /// </summary>
        public enum OxyPlotGain
        {
            /// <summary>
            /// Автоматическое определение графика, в зависимости от параметров доступных графиков
            /// </summary>
            Auto = 0,
            /// <summary>
            /// Усиление от 500%
            /// </summary>
            Gain500 = 1,
            /// <summary>
            /// Усиление от 250%
            /// </summary>
            Gain250 = 2,
            /// <summary>
            /// Усиление от 200%
            /// </summary>
            Gain200 = 3,
            /// <summary>
            /// Усиление от 150%
            /// </summary>
            Gain150 = 4,
            /// <summary>
            /// Усиление от 100%
            /// </summary>
            Gain100 = 5,
            /// <summary>
            /// Усиление от 75%
            /// </summary>
            Gain75 = 6,
            /// <summary>
            /// Усиление от 50%
            /// </summary>
            Gain50 = 7,
            /// <summary>
            /// Усиление от 25%
            /// </summary>
            Gain25 = 8,
        };
        /// <summary>
        /// Config.SpeedCode stores these as plain int through an (int) cast. For example, the
        /// default Speed50 is kept as 1 and read back as 50 mm/s. The values must stay 0–3 in the
        /// order of the speed list on SpeedCode.
        /// </summary>
        public enum OxyPlotSpeed
        {
            /// <summary>
            /// Скорость 25 мм/c
            /// </summary>
            Speed25 = 0,
            /// <summary>
            /// Скорость 50 мм/c
            /// </summary>
            Speed50 = 1,
            /// <summary>
            /// Скорость 100 мм/c
            /// </summary>
            Speed100 = 2,
            /// <summary>
            /// Скорость 200 мм/c
            /// </summary>
            Speed200 = 3,
        };
        /// <summary>
        /// Тип трэнда
        /// </summary>
        public enum TrendType
        {
            /// <summary>
            /// Пульс
            /// </summary>
            Pulse = 0,
            /// <summary>
            /// Сатурация
            /// </summary>
            Satur = 1,
            /// <summary>
            /// Пульс и сатурация
            /// </summary>
            Both = 2,
            /// <summary>
            /// Перфузионный индекс
            /// </summary>
            PI = 4
        }
        /// <summary>
        /// Тип просмотра трэнда
        /// </summary>
        public enum TrendViewType
        {
            /// <summary>
            /// В диапазоне (огибающей)
            /// </summary>
            Envelope = 0,
            /// <summary>
            /// По минутам (трэнд)
            /// </summary>
            Trend = 1
        }
        /// <summary>
        /// Тип канала записи данных
        /// </summary>
        public enum ChannelCode
        {
            /// <summary>
            /// Постоянный канал
            /// </summary>
            KConst = 0,
            /// <summary>
            /// Инвертированный постоянный канал
            /// </summary>
            IKConst = 1,
            /// <summary>
            /// Переменный канал
            /// </summary>
            KVar = 2,
            /// <summary>
            /// Инвертированный переменный канал
            /// </summary>
            IKVar = 3,
            /// <summary>
            /// служебный канал подтверждения записи пакета из 4 данных
            /// </summary>
            Service = 0x07,
        }
        /// <summary>
        /// Состояние работы программы
        /// </summary>
        public enum RunStatus
        {
            /// <summary>
            /// Не работает
            /// </summary>
            None = -10,
            /// <summary>
            /// Запуск
            /// </summary>
            RunFromDB = 0,
            /// <summary>
            /// Мониторинг нового пациента
            /// </summary>
            NewFromDB = 1,
            /// <summary>
            /// Открыт пациент
            /// </summary>
            OpenFromDB = 2,
            /// <summary>
            /// Мониторинг нового пациента без БД
            /// </summary>
            NewWithoutDB = 3,
            /// <summary>
            /// Открыт пациент без БД
            /// </summary>
            OpenWithoutDB = 4
        }
        #endregion
    }
}
