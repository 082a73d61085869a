/*
 * Supplies every user-facing text of the add-in as a pair of Spanish and English strings, grouped
 * by the kind of control that shows it. Each property calls T at each read, so nothing is cached:
 * the language follows CurrentUICulture at the moment of the read, not when the class was first
 * used. Callers that copy a text into a control, as PasswordResetForm's constructor does, keep the
 * language of that moment until the control's text is set again. Spanish is the fallback for any
 * culture that is not English.
 */
using System.Globalization;

namespace alvonia
{
    /// <summary>
    /// The add-in's texts in Spanish (the default) and English, chosen by the thread's
    /// CurrentUICulture at each read.
    /// </summary>
    public static class LResources
    {
        /// <summary>
        /// Compares only the two-letter language code: en-US and en-GB give English, while es-MX,
        /// fr-FR or the invariant culture (code iv) all give Spanish. CurrentUICulture belongs to
        /// the calling thread, so a read on a worker thread whose culture differs from the UI
        /// thread's can return the other language. The appLanguage setting is not read here.
        /// </summary>
        private static string T(string es, string en) => CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "en" ? en : es;

        /// <summary>
        /// Captions for windows, sections and ribbon items; Videoconferencia is what Ribbon1
        /// returns for any control id it does not recognise, and PasswordReset is both the form
        /// title and the message box caption in PasswordResetForm.
        /// </summary>
        public static class Title
        {
            public static string Videoconferencia => T("Videoconferencia", "Video conference");
            public static string Login => T("Iniciar sesión", "Sign in");
            public static string ScheduleMeeting => T("Programar reunión", "Schedule meeting");
            public static string MeetingTitle => T("Título de la reunión", "Meeting title");
            public static string DateTimeTitle => T("Fecha y hora", "Date and time");
            public static string Security => T("Seguridad", "Security");
            public static string MeetingOptions => T("Opciones de la reunión", "Meeting options");
            public static string PasswordReset => T("Cambiar contraseña", "Change password");
        }

        /// <summary>
        /// Days, Weeks and Months are lower-case in both languages, unlike the other labels, and
        /// Week holds only the article El or The rather than a word for week.
        /// </summary>
        public static class Label
        {
            public static string UserID => T("ID de usuario", "User ID");
            public static string Password => T("Contraseña", "Password");
            public static string NewPassword => T("Nueva contraseña", "New password");
            public static string ConfirmPassword => T("Confirmar contraseña", "Confirm password");
            public static string TimeZone => T("Zona horaria", "Time zone");
            public static string Start => T("Inicio", "Start");
            public static string Duration => T("Duración", "Duration");
            public static string RecurringMeeting => T("Reunión periódica", "Recurring meeting");
            public static string Recurrence => T("Periodicidad", "Recurrence");
            public static string RepeatEvery => T("Repetir cada", "Repeat every");
            public static string Days => T("días", "days");
            public static string Weeks => T("semanas", "weeks");
            public static string Months => T("meses", "months");
            public static string Occurson => T("Ocurre el", "Occurs on");
            public static string EndDate => T("Fecha de finalización", "End date");
            public static string Day => T("Día", "Day");
            public static string Week => T("El", "The");
            public static string OftheMonth => T("del mes", "of the month");
            public static string Passcode => T("Código de acceso", "Passcode");
            public static string UsePMI => T("Usar ID personal", "Use PMI");
            public static string HostVideo => T("Video del anfitrión", "Host video");
            public static string ParticipantVideo => T("Video de los participantes", "Participant video");
            public static string JoinBeforeHost => T("Unirse antes que el anfitrión", "Join before host");
        }

        /// <summary>
        /// Login has the same texts as Title.Login but is a separate property, so the two can be
        /// changed independently; Ribbon1 reads this one for its sign-in button.
        /// </summary>
        public static class Button
        {
            public static string Cancel => T("Cancelar", "Cancel");
            public static string Login => T("Iniciar sesión", "Sign in");
            public static string Done => T("Listo", "Done");
        }

        /// <summary>
        /// UnexpectedError ends with a colon because callers append details after it;
        /// PasswordResetForm adds the status code and reason phrase, giving for example "Error
        /// inesperado: 500 Internal Server Error". The LoginError entries carry HTTP status numbers
        /// in their names and their texts follow those codes' usual meanings.
        /// </summary>
        public static class Messages
        {
            public static string LoginError400 => T("Solicitud no válida. Revise los datos ingresados.", "Bad request. Check the details you entered.");
            public static string LoginError401 => T("Usuario o contraseña no válidos.", "Invalid user ID or password.");
            public static string LoginError403 => T("No tiene permiso para iniciar sesión.", "You are not allowed to sign in.");
            public static string LoginError500 => T("Error del servidor. Inténtelo más tarde.", "Server error. Try again later.");
            public static string LoginError504 => T("El servidor no respondió a tiempo. Inténtelo más tarde.", "The server did not answer in time. Try again later.");
            public static string LoginUserlockedError => T("Cuenta bloqueada por demasiados intentos fallidos.", "Account locked after too many failed attempts.");
            public static string LoginExceptionMsg => T("No se pudo iniciar sesión.", "Sign-in failed.");
            public static string UnexpectedError => T("Error inesperado:", "Unexpected error:");
            public static string SocketExceptionMsg => T("No se pudo conectar con el servidor.", "Could not connect to the server.");
            public static string WebExceptionMsg => T("Error de red al conectar con el servidor.", "Network error while connecting to the server.");
            public static string HasInternetAccess => T("Conexión a internet disponible.", "Internet connection available.");
            public static string NoInternetAccessMsg => T("Sin conexión a internet.", "No internet connection.");
            public static string PasswordMessage => T("Los participantes necesitan este código para unirse.", "Participants need this passcode to join.");
            public static string PasswordRequired => T("Ingrese y confirme la nueva contraseña.", "Enter and confirm the new password.");
            public static string PasswordMismatch => T("Las contraseñas no coinciden.", "The passwords do not match.");
        }

        /// <summary>
        /// Three-letter weekday abbreviations, Sunday first, in the same order as the full names in
        /// Dropdownlist.
        /// </summary>
        public static class CheckBox
        {
            public static string Sun => T("Dom", "Sun");
            public static string Mon => T("Lun", "Mon");
            public static string Tue => T("Mar", "Tue");
            public static string Wed => T("Mié", "Wed");
            public static string Thu => T("Jue", "Thu");
            public static string Fri => T("Vie", "Fri");
            public static string Sat => T("Sáb", "Sat");
        }

        /// <summary>
        /// Singular and plural forms are separate properties, so the caller picks one by count.
        /// </summary>
        public static class Dropdownlist
        {
            public static string Hour => T("hora", "hour");
            public static string Hours => T("horas", "hours");
            public static string Minute => T("minuto", "minute");
            public static string Minutes => T("minutos", "minutes");
            public static string None => T("Ninguna", "None");
            public static string Daily => T("Diaria", "Daily");
            public static string Weekly => T("Semanal", "Weekly");
            public static string Monthly => T("Mensual", "Monthly");
            /// <summary>
            /// Spanish Primer and Tercer are the shortened ordinal forms used before a masculine
            /// noun, which every Spanish weekday name is.
            /// </summary>
            public static string First => T("Primer", "First");
            public static string Second => T("Segundo", "Second");
            public static string Third => T("Tercer", "Third");
            public static string Fourth => T("Cuarto", "Fourth");
            public static string Last => T("Último", "Last");
            public static string Sunday => T("Domingo", "Sunday");
            public static string Monday => T("Lunes", "Monday");
            public static string Tuesday => T("Martes", "Tuesday");
            public static string Wednesday => T("Miércoles", "Wednesday");
            public static string Thursday => T("Jueves", "Thursday");
            public static string Friday => T("Viernes", "Friday");
            public static string Saturday => T("Sábado", "Saturday");
        }
    }
}
