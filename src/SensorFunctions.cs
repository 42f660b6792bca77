using System;
using System.Collections;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    /// <summary>
    /// Класс, предоставляющий статические функции, полезные для многочисленных приложений
    /// Navigator.NET
    /// </summary>
    public class NavigatorUtilities
    {
        /// <summary>
        /// Поверка равнества десятичных чисел с учетом погрешности
        /// </summary>
        /// <param name="x">Сравниваемое число</param>
        /// <param name="y">Эталонное число</param>
        /// <param name="PerCent">Допуск при сравнении (доля от эталонного числа)</param>
        /// <returns>Возвращает True, если сравниваемое число находится
        /// в диапазоне от y - y*PerCent до y + y*PerCent</returns>
        public static bool ComapareDecimal(decimal x, decimal y, decimal PerCent)
        {
            // The tolerance is taken from y, not x. Example: y=100 and PerCent=0.05 accept
            // 95..105, and y=-100 accepts -105..-95. With y=0, only x=0 matches.
            decimal dt = Math.Abs(y * PerCent);
            decimal m = y - dt;
            decimal p = y + dt;
            return decimal.Compare(x, m) >= 0 && decimal.Compare(x, p) <= 0;
        }
        /// <summary>
        /// Определяет временное взаимоотношение между двумя объектами.
        /// </summary>
        /// <param name="xFirst">Объект для сравнения.</param>
        /// <param name="xSecond">Объект для сравнения.</param>
        /// <returns>xFirst - xSecond в секундах</returns>
        public static int DateTimeDistance(DateTime xFirst, DateTime xSecond)
        {
            // Convert.ToInt32 rounds the seconds to the nearest integer, with halves going to
            // even. It throws OverflowException for gaps beyond about 68 years.
            int nReturn = Convert.ToInt32(xFirst.Subtract(xSecond).TotalSeconds);
            return nReturn;
        }
        /// <summary>
        /// Определяет временное взаимоотношение между двумя объектами.
        /// </summary>
        /// <param name="xFirst">Объект для сравнения.</param>
        /// <param name="xSecond">Объект для сравнения.</param>
        /// <returns>Модуль (xFirst - xSecond) в секундах</returns>
        public static int DateTimeDistanceModule(DateTime xFirst, DateTime xSecond)
        {
            // The same rounding and overflow rule applies as in DateTimeDistance. For
            // int.MinValue, negation would overflow, but such a value already throws in
            // Convert.ToInt32.
            int nReturn = Convert.ToInt32(xFirst.Subtract(xSecond).TotalSeconds);
            return (nReturn < 0 ? -nReturn : nReturn);
        }
        /// <summary>
        /// Приведение строки с целым числом к целому числу
        /// </summary>
        /// <param name="s">Строка, содержащая текстовое представление целого числа</param>
        /// <param name="defValue">Значение по умолчанию</param>
        /// <returns>Если строка пуста или содержит некорректное значение, 
        /// возвращается значение по умолчанию</returns>
        public static Int32 ConvertToInt32(string s, Int32 defValue)
        {
            // Convert.ToInt32(string) parses with the current culture. Null and empty strings
            // return defValue before it is called.
            if (s == null || s.Length < 1)
                return defValue;
            Int32 nReturn = 0;
            try
            {
                nReturn = Convert.ToInt32(s);
            }
            catch (ArgumentException)
            {
                nReturn = defValue;
            }
            catch (FormatException)
            {
                nReturn = defValue;
            }
            catch (OverflowException)
            {
                nReturn = defValue;
            }
            return nReturn;
        }
        /// <summary>
        /// Приведение строки с датой и временем к типу DateTime
        /// </summary>
        /// <param name="s">Строка, содержащая текстовое представление даты и времени</param>
        /// <param name="defValue">Значение по умолчанию</param>
        /// <returns>Если строка пуста или содержит некорректное значение,
        /// возвращается значение по умолчанию</returns>
        public static DateTime ConvertToDateTime(string s, DateTime defValue)
        {
            DateTime dtReturn = defValue;
            if (s != null && s.Length > 0)
            {
                try
                {
                    // DateTime.Parse uses the current culture. Text that the culture cannot read
                    // falls back to defValue rather than throwing.
                    dtReturn = DateTime.Parse(s);
                }
                catch (ArgumentException)
                {
                    dtReturn = defValue;
                }
                catch (FormatException)
                {
                    dtReturn = defValue;
                }
                catch (OverflowException)
                {
                    dtReturn = defValue;
                }
            }
            return dtReturn;
        }
        /// <summary>
        /// Приведение строки с интервалом времени к типу TimeSpan
        /// </summary>
        /// <param name="s">Строка, содержащая текстовое представление интервала времени</param>
        /// <param name="defValue">Значение по умолчанию</param>
        /// <returns>Если строка пуста или содержит некорректное значение,
        /// возвращается значение по умолчанию</returns>
        public static TimeSpan ConvertToTimeSpan(string s, TimeSpan defValue)
        {
            TimeSpan tsReturn = defValue;
            if (s != null && s.Length > 0)
            {
                try
                {
                    // An out-of-range component such as "25:00" raises OverflowException, which
                    // also yields defValue.
                    tsReturn = TimeSpan.Parse(s);
                }
                catch (ArgumentException)
                {
                    tsReturn = defValue;
                }
                catch (FormatException)
                {
                    tsReturn = defValue;
                }
                catch (OverflowException)
                {
                    tsReturn = defValue;
                }
            }
            return tsReturn;
        }
        /// <summary>
        /// Приведение строки c десятичным числом к десятичному числу
        /// </summary>
        /// <param name="s">Строка, содержащая текстовое представление десятичного числа</param>
        /// <param name="defValue">Значение по умолчанию</param>
        /// <returns>Если строка пуста или содержит некорректное значение, 
        /// возвращается значение по умолчанию</returns>
        public static decimal ConvertToDecimal(string s, decimal defValue)
        {
            if (s == null || s.Length < 1)
                return defValue;
            decimal decReturn = new decimal(0);
            try
            {
                // decimal.Parse uses the current culture, so the decimal separator depends on the
                // thread culture.
                decReturn = decimal.Parse(s);
            }
            catch (ArgumentException)
            {
                decReturn = defValue;
            }
            catch (FormatException)
            {
                decReturn = defValue;
            }
            catch (OverflowException)
            {
                decReturn = defValue;
            }
            return decReturn;
        }
        /// <summary>
        /// Приведение строки c десятичным числом к десятичному числу
        /// </summary>
        /// <param name="s">Строка, содержащая текстовое представление десятичного числа</param>
        /// <returns>Возвращает 0, если строка пуста или содержит некорректное значение</returns>
        public static decimal ConvertToDecimal(string s)
        {
            return ConvertToDecimal(s, new decimal(0));
        }
        /// <summary>
        /// Приведение целого числа к типу TimeSpan
        /// </summary>
        /// <param name="nValue">Число секунд</param>
        /// <param name="tsDefault">Значение по умолчанию</param>
        /// <returns>Если число секунд равно 0 или является отрицательным,
        /// возвращается значение по умолчанию</returns>
        public static TimeSpan ConvertToTimeSpan(int nValue, TimeSpan tsDefault)
        {
            TimeSpan tsReturn = tsDefault;
            // Zero and negative counts return tsDefault, so this overload can never produce a zero
            // or negative interval.
            if (nValue > 0)
            {
                try
                {
                    tsReturn = TimeSpan.FromSeconds(nValue);
                }
                catch (ArgumentException)
                {
                    tsReturn = tsDefault;
                }
                catch (OverflowException)
                {
                    tsReturn = tsDefault;
                }
            }
            return tsReturn;
        }
        /// <summary>
        /// Создает объект типа DateTime по составляющим его компонентам 
        /// даты и времени
        /// </summary>
        /// <param name="DateValue">Значение даты</param>
        /// <param name="TimeValue">Значение времени</param>
        /// <returns>Новый объект типа DateTime</returns>
        public static DateTime CreateDateTime(DateTime DateValue, DateTime TimeValue)
        {
            // The result has DateTimeKind.Unspecified whatever the kinds of the inputs. Ticks
            // below one millisecond in TimeValue are dropped.
            return new DateTime(
                        DateValue.Year, DateValue.Month, DateValue.Day,
                        TimeValue.Hour, TimeValue.Minute, TimeValue.Second, TimeValue.Millisecond);
        }

        private static long LastMessageTicks = 0;
        private static readonly object MessageIDLock = new object();
        /// <summary>
        /// Генерирует идентификатор передачи
        /// </summary>
        /// <returns></returns>
        public static string GenerateMessageID()
        {
            // The format is 19 digits: yyMMddHHmmss in UTC followed by seven fraction digits (100
            // ns ticks). A call within the tick of the one before takes the next tick, so no two
            // calls return the same text.
            long Ticks = DateTime.UtcNow.Ticks;
            lock (MessageIDLock)
            {
                Ticks = Math.Max(Ticks, LastMessageTicks + 1);
                LastMessageTicks = Ticks;
            }
            return new DateTime(Ticks, DateTimeKind.Utc).ToString("yyMMddHHmmssfffffff");
        }

        /// <summary>
        /// Определяет, какая версия системы новее
        /// </summary>
        /// <param name="First">Первая версия программ</param>
        /// <param name="Second">Вторая версия программ</param>
        /// <returns>1, если первая версия больше, 0 - если версии равны,
        /// -1 - если вторая версия больше</returns>
        public static int CompareSoftwareVersion(string First, string Second)
        {
            // Versions are compared through VersionToDecimal, not VersionToInteger, so the two
            // schemes are not interchangeable.
            decimal FirstNumber = NavigatorUtilities.VersionToDecimal(First);
            decimal SecondNumber = NavigatorUtilities.VersionToDecimal(Second);
            return (FirstNumber > SecondNumber ? 1 : (FirstNumber == SecondNumber ? 0 : -1));
        }

        /// <summary>
        /// Преобразует версию программы к целочисленному представлению
        /// </summary>
        /// <param name="SoftwareVersion">Строка с версией программ "1.2.3.4"</param>
        /// <returns>Целочисленное представление версии программ</returns>
        public static int VersionToInteger(string SoftwareVersion)
        {
            int RetValue = 0;
            char[] SplitChars = { '.' };
            // Split on a null string throws NullReferenceException. Callers must pass a non-null
            // version.
            string[] Versions = SoftwareVersion.Split(SplitChars);
            if (Versions.Length > 0)
            {
                RetValue += ConvertToInt32(Versions[0], 0) * 10000000;
                if (Versions.Length > 1)
                {
                    RetValue += ConvertToInt32(Versions[1], 0) * 100000;
                    if (Versions.Length > 2)
                    {
                        RetValue += ConvertToInt32(Versions[2], 0) * 100;
                        if (Versions.Length > 3)
                        {
                            RetValue += ConvertToInt32(Versions[3], 0);
                        }
                    }
                }
            }
            return RetValue;
        }

        /// <summary>
        /// Преобразует версию программы к десятичному представлению
        /// </summary>
        /// <param name="SoftwareVersion">Строка с версией программ "1.2.3.4"</param>
        /// <returns>Десятичное представление версии программ</returns>
        public static decimal VersionToDecimal(string SoftwareVersion)
        {
            decimal RetValue = new decimal(0);
            char[] SplitChars = { '.' };
            string[] Versions = SoftwareVersion.Split(SplitChars);
            if (Versions.Length > 0)
            {
                RetValue += ConvertToDecimal(Versions[0]) * (decimal)1e8;
                if (Versions.Length > 1)
                {
                    RetValue += ConvertToDecimal(Versions[1]) * (decimal)10000;
                    if (Versions.Length > 2)
                    {
                        RetValue += ConvertToDecimal(Versions[2]);
                        if (Versions.Length > 3)
                        {
                            RetValue += ConvertToDecimal(Versions[3]) * (decimal)0.0001;
                        }
                    }
                }
            }
            return RetValue;
        }
        /// <summary>
        /// Сравнивает два IP адреса
        /// </summary>
        /// <param name="First">Первый IP адрес</param>
        /// <param name="Second">Второй IP адрес</param>
        /// <returns>1 - первый больше, 0 - равны, -1 - второй больше</returns>
        public static int CompareIPAdress(string First, string Second)
        {
            // The values from IPAddressToInteger are compared unsigned, so 128.0.0.0 and above
            // rank above 127.255.255.255.
            uint FirstNumber = (uint)NavigatorUtilities.IPAddressToInteger(First);
            uint SecondNumber = (uint)NavigatorUtilities.IPAddressToInteger(Second);
            return (FirstNumber > SecondNumber ? 1 : (FirstNumber == SecondNumber ? 0 : -1));

        }

        /// <summary>
        /// Преобразует IP адрес к целочисленному представлению
        /// </summary>
        /// <param name="IPAddressAsString">Строка с IP адресом в классической записи "127.0.0.1"</param>
        /// <returns>Целочисленное представление IP адреса</returns>
        public static int IPAddressToInteger(string IPAddressAsString)
        {
            int RetValue = 0;
            char[] SplitChars = { '.' };
            string[] IPParts = IPAddressAsString.Split(SplitChars);
            if (IPParts.Length > 0)
            {
                RetValue = ConvertToInt32(IPParts[0], 0);
                if (IPParts.Length > 1)
                {
                    RetValue <<= 8;
                    RetValue |= ConvertToInt32(IPParts[1], 0);
                    if (IPParts.Length > 2)
                    {
                        RetValue <<= 8;
                        RetValue |= ConvertToInt32(IPParts[2], 0);
                        if (IPParts.Length > 3)
                        {
                            RetValue <<= 8;
                            RetValue |= ConvertToInt32(IPParts[3], 0);
                        }
                    }
                }
            }
            return RetValue;
        }
        /// <summary>
        /// Проверка строки на NULL или пустоту
        /// </summary>
        /// <param name="sValue">Значение строки</param>
        /// <returns>Если строка равно null или является строкой нулевой длины,
        /// возвращается True</returns>
        public static bool AskNull(string sValue)
        {
            // This returns true for null and for a zero-length string. Whitespace counts as
            // non-empty.
            return sValue != null && sValue.Length >= 1 ? false : true;
        }
        /// <summary>
        /// Замена null на альтернативное значение
        /// </summary>
        /// <param name="sValue">Значение</param>
        /// <param name="sDef">Альтернативное значение</param>
        /// <returns>Возвращает строку, если sValue не null, в противном
        /// случае возвращает sDef</returns>
        public static string TestNull(string sValue, string sDef)
        {
            // Only null is replaced. An empty string is returned as it is.
            return sValue == null ? sDef : sValue;
        }
        /// <summary>
        /// Замена null на пустую строку
        /// </summary>
        /// <param name="sValue">Значение строки</param>
        /// <returns>Возвращает строку, если sValue не null, в противном
        /// случае пустую строку</returns>
        public static string TestNull(string sValue) 
        {
            return sValue == null ? string.Empty : sValue;
        }
        /// <summary>
        /// Поместить строку в тег
        /// </summary>
        /// <param name="TagName">Имя тега</param>
        /// <param name="Value">Значение</param>
        /// <returns>XML</returns>
        public static string WrapTag(string TagName, string Value)
        {
            XmlDocument myXml = new XmlDocument();
            // CreateElement throws XmlException when TagName is not a valid XML name. The text
            // node escapes Value, so "<" and "&" are safe to pass.
            XmlNode TagNode = myXml.CreateElement(TagName);
            XmlNode ValueNode = myXml.CreateTextNode(Value);
            TagNode.AppendChild(ValueNode);
            myXml.AppendChild(TagNode);
            return myXml.OuterXml;
        }
        /// <summary>
        /// Вытащить значение из тега
        /// </summary>
        /// <param name="theXML">XML</param>
        /// <returns>первый таг и значение</returns>
        public static List<string> UnWrapTag(string theXML)
        {
            XmlDocument myXml = new XmlDocument();
            // A null resolver stops the document from loading external DTDs or entities.
            myXml.XmlResolver = null;
            // Malformed input throws XmlException out of this method.
            myXml.LoadXml(theXML);

            // This always returns two items: the root element name and its full text, with text
            // from nested elements joined.
            return new List<string> {
                myXml.DocumentElement == null ? string.Empty : myXml.DocumentElement.Name,
                myXml.DocumentElement == null ? string.Empty : myXml.DocumentElement.InnerText == null ? 
                        string.Empty : myXml.DocumentElement.InnerText
            };
        }

        /// <summary>
        /// Получить числовое значение (могу содержать символы табликы Меркатора) в дуговых секундах
        /// </summary>
        /// <param name="s">Строка с числовым значением 12~34'56.78'' или 60.98''</param>
        /// <param name="defValue">Значение по умолчанию</param>
        /// <returns>Числовое значение в дуговых секундах</returns>
        public static int ParseAgreeValue(string s, int defValue)
        {
            // Units here are 1/36000 of a degree (tenths of an arc second), the same scale
            // FromDUToGratuate divides by. Table notation, such as 12~34'56.78'' or 60.98'', is
            // read by its marks: a degree is 36000 units, a minute 600 and a second 10.
            Match Table = Regex.Match(s ?? string.Empty, @"^\s*(-?)(?:(\d+(?:\.\d+)?)~)?(?:(\d+(?:\.\d+)?)')?(?:(\d+(?:\.\d+)?)'')?\s*$");
            if (s != null && (s.Contains("~") || s.Contains("'")) && Table.Success)
            {
                decimal Units = 0;
                int[] UnitsPerMark = { 36000, 600, 10 };
                for (int i = 0; i < 3; i++)
                    if (Table.Groups[i + 2].Success)
                        Units += decimal.Parse(Table.Groups[i + 2].Value, System.Globalization.CultureInfo.InvariantCulture) * UnitsPerMark[i];
                return (Table.Groups[1].Value == "-" ? -1 : 1) * decimal.ToInt32(Units);
            }
            // Empty or unparsable input is treated as defValue read as whole degrees, so a default
            // of 5 becomes 180000, not 5.
            decimal d = ConvertToDecimal(s, new decimal(defValue));
            int Sign = (d < new decimal(0) ? -1 : 1);
            decimal Temp = (Sign == -1 ? -d : d);

            // The fraction is read as minutes and seconds written after the point (DD.MMSS...), so
            // it is scaled by 10000 and then by 3.6. Example: 12.5 gives 12*36000 + 0.5*10000*3.6
            // = 432000 + 18000 = 450000.
            decimal NonFractional = decimal.Truncate(Temp);
            decimal Fractional = decimal.Multiply((Temp - NonFractional), new decimal(10000))
                                 * decimal.Divide(new decimal(36), new decimal(10));

            // decimal.ToInt32 truncates toward zero, so any part of the fraction below one unit is
            // dropped. The sign is applied after the magnitude is built, so -12.5 gives -450000.
            return Sign * (decimal.ToInt32(NonFractional) * 36000 + decimal.ToInt32(Fractional));
        }
        /// <summary>
        /// Число в дуговых секундах обратно в табличный вид
        /// </summary>
        /// <param name="Value">Число в дуговых секундах</param>
        /// <returns>Строковый вариант в табеличном виде 98~76'54'' и так далее</returns>
        public static string  FormatAgree(int Value)
        {
            // Negative values with a magnitude under 10 are less than one arc second. They lose
            // their sign so that "-0~00'00''" is never printed.
            bool IsNegative = (Value < 0);
            if (IsNegative)
            {
                Value = -Value;
                if (Value < 10)
                {
                    IsNegative = false;
                }
            }

            // This is the inverse of ParseAgreeValue: 600 units make a minute and 60 minutes make
            // a degree. Example: 450000 gives Sec=0, idx=750, Min=30, Grad=12, so the text is
            // "12~30'00''".
            int idx = Value;
            int Sec = idx % 600;
            idx = (idx - Sec) / 600;
            int Min = idx % 60;
            int Grad = (idx - Min) / 60;
            // Tenths of an arc second are dropped here, so the output is not exact to the last
            // unit and will not always round-trip.
            Sec = Sec / 10;

            string RetValue = (IsNegative ? "-" : string.Empty)
                               + Grad.ToString() + "~" + Min.ToString("0#") + "'" + Sec.ToString("0#") + "''";
            return RetValue;
        }


        /// <summary>
        /// Перевести число в дуговых секундах в градусы
        /// </summary>
        /// <param name="theDU">Значение в дуговых секундах</param>
        /// <returns>Значение в градусах</returns>
        public static decimal FromDUToGratuate(int theDU)
        {
            return decimal.Divide(new decimal(theDU), new decimal(3600*10));
        }
        /// <summary>
        /// Перевести число в дуговых секундах в градусы
        /// </summary>
        /// <param name="theDU">Значение в дуговых секундах</param>
        /// <returns>Значение в градусах</returns>
        public static decimal FromDUToGratuate(decimal theDU)
        {
            return decimal.Divide(theDU, new decimal(3600*10));
        }
        /// <summary>
        /// Перевести угол из градусов в радианы
        /// </summary>
        /// <param name="dGrad">Угол в градусах</param>
        /// <returns>Угол в радианах</returns>
        public static decimal ToRadian(decimal dGrad)
        {
            // Math.PI is converted to decimal, so precision is limited by the double value of pi.
            return decimal.Divide(decimal.Multiply(System.Convert.ToDecimal(Math.PI), dGrad), new decimal(180));
        }
        /// <summary>
        /// Перевести угол из градусов в радианы
        /// </summary>
        /// <param name="dGrad">Угол в градусах</param>
        /// <returns>Угол в радианах</returns>
        public static double ToRadianD(double dGrad)
        {
            return Math.PI * dGrad / 180.0;
        }

        /// <summary>
        /// Перевод байта в битовую строку (0 элемент - самый младший бит)
        /// </summary>
        /// <param name="xByte">Байт для перевода</param>
        /// <returns>Строка с битами Первый бит - самый младший</returns>
        public static BitArray ByteToBitArray(uint xByte)
        {
            // Only the low 8 bits of xByte are kept. Index 0 is the least significant bit.
            BitArray theBitArray = new BitArray(8);
            uint x = xByte;
            for (int i = 0; i < 8; i++)
            {
                if ( (x & 0x1) != 0) theBitArray.Set(i,true);
                x = x >> 1;
            }
            return theBitArray;
        }
        /// <summary>
        /// Массив байт в строку hex
        /// </summary>
        /// <param name="MsgId">Массив байт</param>
        /// <returns>MsgId в строковом виде</returns>
        public static string ByteArrayToString(byte[] MsgId)
        {
            if (MsgId == null)
                return string.Empty;
            int nLen = MsgId.Length;
            string retvalue = string.Empty;
            for (int i = 0; i < nLen; i++)
            {
                // "X2" writes each byte as two digits. Example: {0x01, 0x23} gives "0123".
                retvalue += MsgId[i].ToString("X2");
            }
            return retvalue;
        }

        /// <summary>
        /// Длина отрезка кривой Земли
        /// </summary>
        /// <param name="dLongX">Долгота начала</param>
        /// <param name="dLatX">Широта начала</param>
        /// <param name="dLongY">долгота конца</param>
        /// <param name="dLatY">Широта конца</param>
        /// <returns>Длина отрезка</returns>
        public static decimal SegmentLength(decimal dLongX, decimal dLatX, decimal dLongY, decimal dLatY)
        {
            double X_Lat = System.Convert.ToDouble(ToRadian(dLatX));
            double Y_Lat = System.Convert.ToDouble(ToRadian(dLatY));
            double X_Long = System.Convert.ToDouble(ToRadian(dLongX));
            double Y_Long = System.Convert.ToDouble(ToRadian(dLongY));

            double P = (Y_Long - X_Long);
            double sin_X_Lat = Math.Sin(X_Lat);
            double sin_Y_Lat = Math.Sin(Y_Lat);
            double cos_X_Lat = Math.Cos(X_Lat);
            double cos_Y_Lat = Math.Cos(Y_Lat);
            double sin_P = Math.Sin(P);
            double cos_P = Math.Cos(P);

            double a1 = cos_Y_Lat * sin_P;
            double a2 = cos_X_Lat * sin_Y_Lat - sin_X_Lat * cos_Y_Lat * cos_P;
            double a3 = sin_X_Lat * sin_Y_Lat + cos_X_Lat * cos_Y_Lat * cos_P;

            // This is the great-circle central angle in the atan2 form, which stays stable for
            // both very close and nearly antipodal points. The result is in radians.
            double Length = Math.Atan2(Math.Sqrt(a1 * a1 + a2 * a2), a3);
            // decimal(6372795, 0, 0, false, 3) is 6372.795, the Earth radius in kilometres used by
            // SegmentLengthD too, so the result is in kilometres. The double to decimal conversion
            // throws if Length is NaN.
            return decimal.Multiply(System.Convert.ToDecimal(Length), new decimal(6372795, 0, 0, false, 3));
        }
        /// <summary>
        /// Длина отрезка кривой Земли
        /// </summary>
        /// <param name="dLongX">Долгота начала</param>
        /// <param name="dLatX">Широта начала</param>
        /// <param name="dLongY">долгота конца</param>
        /// <param name="dLatY">Широта конца</param>
        /// <returns>Длина отрезка в километрах</returns>
        public static double SegmentLengthD(double dLongX, double dLatX, double dLongY, double dLatY)
        {
            double X_Lat = ToRadianD(dLatX);
            double Y_Lat = ToRadianD(dLatY);
            double X_Long = ToRadianD(dLongX);
            double Y_Long = ToRadianD(dLongY);

            double P = (Y_Long - X_Long);
            double sin_X_Lat = Math.Sin(X_Lat);
            double sin_Y_Lat = Math.Sin(Y_Lat);
            double cos_X_Lat = Math.Cos(X_Lat);
            double cos_Y_Lat = Math.Cos(Y_Lat);
            double sin_P = Math.Sin(P);
            double cos_P = Math.Cos(P);

            double a1 = cos_Y_Lat * sin_P;
            double a2 = cos_X_Lat * sin_Y_Lat - sin_X_Lat * cos_Y_Lat * cos_P;
            double a3 = sin_X_Lat * sin_Y_Lat + cos_X_Lat * cos_Y_Lat * cos_P;

            double Length = Math.Atan2(Math.Sqrt(a1 * a1 + a2 * a2), a3);
            // This uses the same formula and radius as SegmentLength, but stays in double the
            // whole way.
            return Length * 6372.795;
        }

        /// <summary>
        /// Расчитывает расстояние между точкой и сегментом.
        /// </summary>
        /// <param name="xPoint">координаты точки</param>
        /// <param name="xSegment">Отрезок</param>
        /// <returns>Расстояние от точки до отрезка</returns>
        public static decimal DistancePointToSegment(NavigatorPoint xPoint, NavigatorSegment xSegment)
        {
            // This projects P onto AB. c1 <= 0 means the foot lies before A; c2 <= c1 means it
            // lies past B. A zero-length segment gives c1 = 0, so it returns the distance to A
            // before c2 can be used as a divisor.
            NavigatorVector v = xSegment.Vector; // Вектор AB
            NavigatorVector w = new NavigatorVector(xSegment.BeginPoint, xPoint); // Вектор AP

            decimal c1 = ScalarMultiply(w, v);
            if (decimal.Compare(c1, new decimal(0)) <= 0)
            {
                return DistancePointToPoint(xPoint, xSegment.BeginPoint); // расстояние до точки A
            }
            decimal c2 = ScalarMultiply(v, v);
            if (decimal.Compare(c2, c1) <= 0)
            {
                return DistancePointToPoint(xPoint, xSegment.EndPoint); // расстояние до точки B
            }
            // The foot of the perpendicular is A + AB*(c1/c2). Here 0 < c1/c2 < 1 holds.
            NavigatorPoint p = xSegment.BeginPoint.Add(v.Multiply(decimal.Divide(c1,c2)));
            return DistancePointToPoint(xPoint, p);
        }
        /// <summary>
        /// Расчитывает расстояние между точками
        /// </summary>
        /// <param name="xFromPoint">От точки</param>
        /// <param name="xToPoint">До точки</param>
        /// <returns>Длина отрезка</returns>
        public static decimal DistancePointToPoint(NavigatorPoint xFromPoint, NavigatorPoint xToPoint)
        {
            NavigatorVector v = new NavigatorVector(xFromPoint, xToPoint);
            return v.Length;
        }
        /// <summary>
        /// Скалярное произведение векторов
        /// </summary>
        /// <param name="v">Вектор 1</param>
        /// <param name="w">Вектор 2</param>
        /// <returns>Скаллярное произведение</returns>
        public static decimal ScalarMultiply(NavigatorVector v, NavigatorVector w)
        {
            return decimal.Add(decimal.Multiply(v.X, w.X), decimal.Multiply(v.Y, w.Y));
        }
    }

    /// <summary>Класс описывает точку на экране монитора.
    /// </summary>
    public class NavigatorPoint
    {
        public decimal X;
        public decimal Y;

        public NavigatorPoint()
        {
            X = new decimal(0);
            Y = new decimal(0);
        }
        public NavigatorPoint(decimal dx, decimal dy)
        {
            X = dx;
            Y = dy;
        }
        /// <summary>Конструктор, который копирует исходную точку.
        /// </summary>
        public NavigatorPoint(NavigatorPoint xOriginal)
        {
            X = xOriginal.X;
            Y = xOriginal.Y;
        }

        public NavigatorPoint Add(NavigatorVector xVector)
        {
            return new NavigatorPoint(decimal.Add(this.X,xVector.X),decimal.Add(this.Y,xVector.Y));
        }
    }

    /// <summary>
    /// Класс NavigatorVector представляет собой вектор на экране монитора.
    /// </summary>
    public class NavigatorVector
    {
        public decimal X;
        public decimal Y;

        public NavigatorVector()
        {
            X = new decimal(0);
            Y = new decimal(0);
        }
        public NavigatorVector(decimal vx, decimal vy)
        {
            X = vx;
            Y = vy;
        }
        /// <summary>
        /// Конструктор вектора из точки xBegin в точку xEnd
        /// </summary>
        /// <param name="xBegin">Начальная точка вектора</param>
        /// <param name="xEnd">Конечная точка вектора</param>
        public NavigatorVector(NavigatorPoint xBegin, NavigatorPoint xEnd)
        {
            X = decimal.Subtract(xEnd.X,xBegin.X);
            Y = decimal.Subtract(xEnd.Y,xBegin.Y);
        }
        /// <summary>Конструктор, который копирует исходный вектор.
        /// </summary>
        public NavigatorVector(NavigatorVector xOriginal)
        {
            X = xOriginal.X;
            Y = xOriginal.Y;
        }

        /// <summary>
        /// Возвращает длину вектора
        /// </summary>
        public decimal Length
        {
            get
            {
                // The square root is taken in double, so very large decimals lose precision, and
                // values beyond the double-to-decimal range throw OverflowException.
                return new decimal(Math.Sqrt(decimal.ToDouble(decimal.Add(decimal.Multiply(X,X),decimal.Multiply(Y,Y)))));
            }
        }
        /// <summary>
        /// Перемножить этот векор на число
        /// </summary>
        /// <param name="coef">Число для умножения для умножения</param>
        /// <returns>Вектор, умноженный на число</returns>
        public NavigatorVector Multiply(decimal coef)
        {
            return new NavigatorVector(decimal.Multiply(X, coef), decimal.Multiply(Y, coef));
        }
    }

    /// <summary>
    /// Класс NavigatorSegment представляет собой отрезок на экране монитора.
    /// </summary>
    public class NavigatorSegment
    {
        public NavigatorPoint BeginPoint;
        public NavigatorPoint EndPoint;

        public NavigatorSegment()
        {
            BeginPoint = new NavigatorPoint();
            EndPoint = new NavigatorPoint();
        }
        public NavigatorSegment(NavigatorPoint xBegin, NavigatorPoint xEnd)
        {
            // The points are copied, so later changes to xBegin or xEnd do not move the segment.
            BeginPoint = new NavigatorPoint(xBegin);
            EndPoint = new NavigatorPoint(xEnd);
        }
        public NavigatorSegment(decimal a_x, decimal a_y, decimal b_x, decimal b_y)
        {
            BeginPoint = new NavigatorPoint(a_x, a_y);
            EndPoint = new NavigatorPoint(b_x, b_y);
        }
        /// <summary>Конструктор, который копирует исходный отрезок.
        /// </summary>
        public NavigatorSegment(NavigatorSegment xOriginal)
        {
            BeginPoint = new NavigatorPoint(xOriginal.BeginPoint);
            EndPoint = new NavigatorPoint(xOriginal.EndPoint);
        }

        /// <summary>
        /// Получить вектор
        /// </summary>
        public NavigatorVector Vector
        {
            get
            { 
                // A new vector is built on each call. Changing it does not change the segment.
                return new NavigatorVector(BeginPoint, EndPoint); 
            }
        }
        /// <summary>
        /// Получить длину отрезка
        /// </summary>
        public decimal Length
        {
            get
            {
                return Vector.Length;
            }
        }
    }

    public class NavigatorPolygon
    {
        public List<NavigatorPoint> thePoints;

        public NavigatorPolygon() 
        {
            thePoints = new List<NavigatorPoint>();
        }
        public NavigatorPolygon(List<NavigatorPoint> xPointList)
        {
            thePoints = new List<NavigatorPoint>();
            foreach(NavigatorPoint thePoint in xPointList)
            {
                // Each point is copied, so the polygon does not share point objects with the
                // caller's list.
                thePoints.Add(new NavigatorPoint(thePoint));
            }
        }

        /// <summary>Конструктор, который копирует исходный полигон.
        /// </summary>
        public NavigatorPolygon(NavigatorPolygon xOriginal)
        {
            thePoints = new List<NavigatorPoint>();
            foreach (NavigatorPoint thePoint in xOriginal.thePoints)
            {
                thePoints.Add(new NavigatorPoint(thePoint));
            }
        }

        public bool IsPointInner(NavigatorPoint navigatorPoint)
        {
            List<decimal> xPList = new List<decimal>();
            List<decimal> yPList = new List<decimal>();
            foreach (NavigatorPoint xPoint in thePoints)
            {
                xPList.Add(xPoint.X);
                yPList.Add(xPoint.Y);
            }
            // The first vertex is appended again to close the ring, so the last edge joins back to
            // the start. thePoints must hold at least one point, or indexing [0] throws.
            xPList.Add(thePoints[0].X);
            yPList.Add(thePoints[0].Y);

            int i = 0;
            bool inner = false;

            do
            {
                // This is a ray-crossing test. The branch is taken only when p1 equals p2, that
                // is, when the edge i..i+1 crosses the horizontal line through the point. In that
                // case the two Y values differ, so the division below never divides by zero.
                bool p1 = navigatorPoint.Y > yPList[i];
                bool p2 = navigatorPoint.Y <= yPList[i + 1];
                if (!(p1 && !p2) && !(p2 && !p1))
                {
                    // The parity flips each time the crossing of an edge lies to the right of the
                    // point. An odd count of such crossings means the point is inside.
                    if (navigatorPoint.X - xPList[i] < (navigatorPoint.Y - yPList[i]) * (xPList[i + 1] - xPList[i]) / (yPList[i + 1] - yPList[i]))
                    {
                        inner = !inner;
                    }
                }
                i++;
            } while (i <= thePoints.Count - 1);

            return inner;
        }

    }

    public class AreaNameType
    {
        private string _AreaNameType_Code;
        public string Code
        {
            get { return _AreaNameType_Code; }
            set { _AreaNameType_Code = value; }
        }
        private string _AreaNameType_Value;
        public string Value
        {
            get { return _AreaNameType_Value; }
            set { _AreaNameType_Value = value; }
        }
    }

    public class CarEnvironment
    {
        public int ID;
        public int Element_ID;
        public string Code;
        public string Name;
        public string StateCode;
        public string StatusCode;
        public string Info;
        public int SourceNumber;
        public string GarageNumber;
        public string Marka;
        public string RegCode;
        public int SensorEngineID;
        public int SensorFuelID;
        public Dictionary<string, string> theProperties;
        public List<GroupEnvironment> theGroups;

        public CarEnvironment(GlobeDataContext db, string GarageNumber, string UserName)
        {
            // формируем класс информации об объекте
            var ThisCar = from a in db.Cars
                          where String.Compare( a.Car_GarageNumber, GarageNumber, true) == 0
                          select a;
            foreach(Car xCar in ThisCar)
            {
                this.Element_ID = xCar.Element_ID;
                this.ID = xCar.Car_ID;
                this.GarageNumber = xCar.Car_GarageNumber;
                // A missing source number is stored as -1. A missing engine or fuel sensor is
                // stored as 0.
                this.SourceNumber = xCar.Car_SourceNumber.HasValue ? xCar.Car_SourceNumber.Value : -1;
                this.Marka = xCar.Car_Marka;
                this.RegCode = xCar.Car_RegCode;
                this.SensorEngineID = xCar.Car_SensorEngine.HasValue ? xCar.Car_SensorEngine.Value : 0;
                this.SensorFuelID = xCar.Car_SensorFuel.HasValue ? xCar.Car_SensorFuel.Value : 0;

                this.theProperties = new Dictionary<string, string>();
                var GetProperties = from a in db.ValueElementProperties
                                    where a.Element_ID == xCar.Element_ID
                                    select a;
                
                foreach(ValueElementProperty xProp in GetProperties)
                {
                    // If an element holds the same property code more than once, the last value
                    // read wins.
                    this.theProperties[xProp.AppProperty.AppProperty_Code] = xProp.ValueElementProperty_Value;
                }

                this.theGroups = new List<GroupEnvironment>();
                // Only the groups visible to UserName under "ELEMENT.GROUP" are loaded. Each one
                // loads its routes and areas at once.
                var thisGroup = db.Access_SelectRelationParentsByCode( UserName, "ELEMENT.GROUP", xCar.Element_ID );
                foreach (Access_SelectRelationParentsByCodeResult xResult in thisGroup)
                {
                    // This assumes EnableElement_ID always has a value. .Value throws
                    // InvalidOperationException otherwise.
                    this.theGroups.Add(new GroupEnvironment(db, xResult.EnableElement_ID.Value, UserName));
                }
                break;
            }

        }
        internal AreaNameType[] GetPointAreas(NavigatorPoint thePoint)
        {
            // The method requires theGroups to be set, which happens only when the constructor
            // found the car.
            List<AreaNameType> theNames = new List<AreaNameType>();
            foreach( GroupEnvironment xGroup in this.theGroups )
            {
                foreach( RouteEnvironment xRoute in xGroup.theRoutes )
                {
                    foreach( AreaEnvironment xArea in xRoute.theAreas )
                    {
                        // An area already collected through another group or route is skipped.
                        if (theNames.Where(l => l.Code == xArea.Code).ToList().Count > 0) continue;
                        if (xArea.Contains(thePoint))
                        {
                            theNames.Add(new AreaNameType
                            {
                                Code = xArea.Code,
                                Value = xArea.Name
                            });
                        }
                    }
                }
            }
            return theNames.ToArray();
        }
 
    }

    public class SensorRecord
    {
        public int SnapShot_ID;
        public string SnapShot_GUID;
        public DateTime EventTime;
        public int Speed;
        public decimal X;
        public decimal Y;
        public uint BeforeSignal;
        public uint CurrentSignal;
        public uint AfterSignal;
        public uint SensorsCurrentSignal;

        public SensorRecord()
        {
            SnapShot_ID = 0;
            SnapShot_GUID = string.Empty;
            // The default event time is the moment of construction in UTC, not a neutral value.
            EventTime = DateTime.UtcNow;
            Speed = 0;
            X = new decimal(0);
            Y = new decimal(0);
            BeforeSignal = 0;
            CurrentSignal = 0;
            AfterSignal = 0;
            SensorsCurrentSignal = 0;
        }
    }
    public class GroupEnvironment
    {
        public int ID;
        public int Element_ID;
        public string Code;
        public string Name;
        public string StateCode;
        public string StatusCode;
        public string Info;
        public List<RouteEnvironment> theRoutes;

        public GroupEnvironment( GlobeDataContext db, int GroupElementID, string UserName )
        {
            // формируем класс информации об объекте
            var ThisGroup = from a in db.Groups
                            where a.Element_ID == GroupElementID
                            select a;
            // Only the first matching group is used. When none is found, theRoutes stays null.
            foreach (Group xGroup in ThisGroup)
            {
                this.Element_ID = xGroup.Element_ID;
                this.ID = xGroup.Group_ID;
                this.theRoutes = new List<RouteEnvironment>();

                // строим классы для привязанных маршрутов
                var thisRoute = db.Access_SelectRelationEntitiesByCode(UserName, "ELEMENT.ROUTE", GroupElementID);
                foreach (Access_SelectRelationEntitiesByCodeResult xResult in thisRoute)
                {
                    this.theRoutes.Add(new RouteEnvironment(db, xResult.EnableElement_ID.Value, UserName));
                }
                break;
            }
        }
    }

    /// <summary>
    /// Mошин состояний для второй версии ДМ
    /// </summary>
    public enum DM2V2State
    {
        /// <summary>
        /// Высокие обороты
        /// </summary>
        HighRotation = 0x0,
        /// <summary>
        /// Выкл
        /// </summary>
        Off = 0x1,
        /// <summary>
        /// Низкие обороты
        /// </summary>
        LowRotation = 0x2,
        /// <summary>
        /// The values 0..7 are fixed and may be compared with raw sensor codes, so they must not be
        /// renumbered.
        /// </summary>
        Error = 0x3,
        KZ_Port1 = 4,
        KZ_Port2 = 5,
        Break_Port1 = 6,
        Break_Port2 = 7
    }

    /// <summary>
    /// The numeric values 0..3 identify the sensor generation and must stay stable.
    /// </summary>
    public enum EnineSensorType
    {
        /// <summary>
        /// Неизвестно
        /// </summary>
        NONE = 0,
        /// <summary>
        /// Устаревшая версия
        /// </summary>
        DM1 = 1,
        /// <summary>
        /// Устаревшая версия
        /// </summary>
        DM2 = 2,
        /// <summary>
        /// Последняя версия
        /// </summary>
        DM2V2 = 3
    }

    interface ISensorFunctions
    {
        /// <summary>
        /// Соединение с БД GlobeDB и UniversalDB ModifyHistory
        /// </summary>
        /// <returns></returns>
        bool ConnectToDataBases(string GlobeDB_ConnectionString, string UniversalDB_ConnectionString);
        /// <summary>
        /// Выбрать историю датчика
        /// </summary>
        /// <param name="From">От</param>
        /// <param name="To">До</param>
        /// <returns>История</returns>
        List<SensorRecord> GetSensorHistory(DateTime From, DateTime To);
        /// <summary>
        /// Чего за двигатель
        /// </summary>
        /// <returns>Тип датчика</returns>
        EnineSensorType GetEngineSensorType();

        List<SensorTypes> GetSensorStates(List<SensorRecord> Measures, string Port);
        string GetSensorPort(string PropCode);
        /// <summary>
        /// Время в зоне первой версии
        /// </summary>
        /// <param name="State">Зона</param>
        /// <returns>Секунды</returns>
        int GetSensorStateDuration(List<SensorTypes> GetSensorStates, LineGuardZoneState State);
        /// <summary>
        /// Время в зоне второй версии
        /// </summary>
        /// <param name="State">Зона</param>
        /// <returns>Секунды</returns>
        int GetDM2V2StateDuration(List<DM2V2ItemType> GetSensorStates, DM2V2State State);
        string[] GetDM2V2Ports();
        List<DM2V2ItemType> GetDM2V2SensorStates(List<SensorRecord> Measures, string PortCode1, string PortCode2);

    }

    /// <summary>
    /// The members after NoChange take implicit values 1..12 in order, so inserting a member shifts
    /// every later value.
    /// </summary>
    internal enum LineGuardZoneChangeState
    {
        NoChange = 0,

        Norma_Alarm,
        Norma_KZ,
        Norma_Break,

        Alarm_Norma,
        Alarm_KZ,
        Alarm_Break,

        KZ_Alarm,
        KZ_Norma,
        KZ_Break,

        Break_Alarm,
        Break_Norma,
        Break_KZ,
    }

    /// <summary>
    /// The values 0..3 are explicit and are used as zone codes, so they must not change.
    /// </summary>
    public enum LineGuardZoneState
    {
        Norma = 0,
        Alarm = 1,
        KZ = 2,
        Break = 3
    };
}
