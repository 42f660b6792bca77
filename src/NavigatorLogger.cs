/*
 * A static, switchable logger that writes each message through Debug.WriteLine, tagged with the
 * shared Prefix and a level word. Both static fields apply to the whole process: setting IsEnable
 * to false silences every method, and changing Prefix affects all later lines. Debug.WriteLine is
 * conditional on DEBUG, so builds without that symbol write nothing whatever IsEnable says.
 */
using System;
using System.Diagnostics;

namespace Navigator.Brivetia.Services.SensorFunctions
{
    public class NavigatorLogger
    {
        #region Fields (2) 

        public static bool IsEnable = true;
        public static string Prefix = "FuelHistory library";

        #endregion Fields 

        #region Methods (6)
        //Простое сообщение
        public static void Add(string msg)
        {
            if (IsEnable)
                Debug.WriteLine(Prefix + ": " + msg);

        }
        //Вывод предупреждения
        public static void AddWarning(string msg)
        {
            if (IsEnable)
                Debug.WriteLine(Prefix + ".Warning: " + msg);

        }
        //Вывод ошибки для записи
        public static void AddError(string msg)
        {
            if (IsEnable)
                Debug.WriteLine(Prefix + ".Error: " + msg);

        }
        //Вывод критической ошибки для записи
        public static void AddCriticalError(string msg)
        {
            if (IsEnable)
                Debug.WriteLine(Prefix + ".CriticalError: " + msg);

        }
        //Сообщение и Exception
        public static void Add(Exception e, string msg)
        {
            // The exception is appended in its string form, which includes its type, message and
            // stack trace.
            if (IsEnable)
                Debug.WriteLine(Prefix + ".Exception: " + msg + " : "+e);

        }
        //Сообщение об исключении, перехваченом в методе
        public static void MethodError(Exception e, string MethodName)
        {
            if (IsEnable)
                Debug.WriteLine(Prefix + ": Error in " + MethodName + ": " + e);

        }
        #endregion Methods
    }
}
