/*
 * Declares plain data classes that hold only auto-implemented properties and have no methods or
 * checks, so they only carry values that other code fills, reads or serializes. Some nest others:
 * LoginResponse holds a UserDetails, spPayload holds spSettings and spRecurrence, GetVersionRes
 * and timeZone hold lists, chkUser holds userData and ScheduledRes holds ScheduledData. No setter
 * validates its input, so ranges, required fields and the link between related flags must be kept
 * by the code that builds or reads these objects.
 */
using System;
using System.Collections.Generic;
using System.Net;

namespace alvonia
{
    /// <summary>
    /// When status is never set it stays false, which reads the same as an explicit false.
    /// </summary>
    public class internetResponse{
        public bool status {get;set;}
        public string message {get;set;}
    }

    public class GetVersionRes {
        public List<VersionDetail> versionDetails { get; set; }
    }

    public class VersionDetail
    {
        public string platform { get; set; }
        public int tmPlatformId { get; set; }
        public string versionCode { get; set; }
        public string versionName { get; set; }
        /// <summary>
        /// isRequired is an int rather than a bool, so callers compare it to a number, and an unset
        /// value reads as 0.
        /// </summary>
        public int isRequired { get; set; }
        public string URL { get; set; }
        /// <summary>
        /// message and timeZone are typed object, so any value can be stored here and a reader must
        /// check or cast the runtime type before using it.
        /// </summary>
        public object message { get; set; }
        public object timeZone { get; set; }
    }

    public class LoginResponse
    {
        /// <summary>
        /// When StatusCode is never set it holds (HttpStatusCode)0, which matches no named member
        /// of the enum, so comparing it with a specific code is false until it is assigned.
        /// </summary>
        public bool Exception { get; set; }
        public HttpStatusCode StatusCode { get; set; }
        public string message { get; set; }
        public string token { get; set; }
        /// <summary>
        /// user is null until assigned, so reading its fields needs a null check first.
        /// </summary>
        public UserDetails user { get; set; }
    }

    public class UserDetails
    {
        public int tmCustomerId { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public string zoomUserId { get; set; }
        /// <summary>
        /// zoomNumber is object while zoomUserId is string, so this value needs a type check before
        /// it is used as text or as a number.
        /// </summary>
        public object zoomNumber { get; set; }
        public int zoomParticipants { get; set; }
        public string zoomFirstName { get; set; }
        public string zoomEmail { get; set; }
        public string productId { get; set; }
        public string provider_id { get; set; }
        public string customerId { get; set; }
        public string contractRef { get; set; }
        public string tracking_id { get; set; }
        /// <summary>
        /// migratedUsers, isLoggedIn and updatePassword are ints rather than bools, and each reads
        /// as 0 when unset.
        /// </summary>
        public int migratedUsers { get; set; }
        public int isLoggedIn { get; set; }
        public string timeZone { get; set; }
        public int userTimeZoneOffset { get; set; }
        public int updatePassword { get; set; }
        /// <summary>
        /// pmi here is a long, but InstantPayload.pmi is a bool, so the two cannot be copied
        /// directly from one to the other.
        /// </summary>
        public long pmi { get; set; }
        public string personalMeetingURL { get; set; }
        public bool InternalPlan { get; set; }
    }

    public class passwordResetPayload
    {
        public string contractRef { get; set; }
        public string email { get; set; }
        public string password { get; set; }
    }

    public class passwordResetRes
    {
        public string message { get; set; }
    }

    public class UpdateLicenseRes
    {
        public bool status { get; set; }
        public string message { get; set; }
        public string data { get; set; }
    }

    public class BaseResponse
    {
        public string Message { get; set; }
    }

    public class InstantMeetingRes
    {
        public string type { get; set; }
        public string email { get; set; }
        public string zoomUserId { get; set; }
        public string zak { get; set; }
        public long meeting_id { get; set; }
        public string password { get; set; }
        public string signature { get; set; }
        public string username { get; set; }
        public string message { get; set; }
        public string meetingLaunchUrl { get; set; }
    }

    public class InstantPayload
    {
        public int tmCustomerId { get; set; }
        public string zoomUserId { get; set; }
        public string zoomFirstName { get; set; }
        public string zoomEmail { get; set; }
        public string contractRef { get; set; }
        public string timezone { get; set; }
        public string topic { get; set; }
        public bool pmi { get; set; }
        public string language { get; set; }
    }
    /// <summary>
    /// This class is unrelated to the timeZone property in VersionDetail, which is typed object and
    /// does not refer to this type.
    /// </summary>
    public class timeZone
    {
        /// <summary>
        /// timeZoneArray is null until assigned, not an empty list, so iterating over it unchecked
        /// throws.
        /// </summary>
        public List<TimeZoneArray> timeZoneArray { get; set; }
        public HttpStatusCode StatusCode { get; set; }
    }

    public class TimeZoneArray
    {
        public int timezoneId { get; set; }
        public string timezoneName { get; set; }
        public string timezoneText { get; set; }
        public int userTimeZoneOffset { get; set; }
    }

    /// <summary>
    /// TimeZoneOption and RecurrenceOption share the same Text and Value shape but are separate
    /// types, so one cannot be passed where the other is expected.
    /// </summary>
    public class TimeZoneOption
    {
        public string Text { get; set; }
        public int Value { get; set; }

    }
    public class spRecurrence
    {
        /// <summary>
        /// Each int field reads as 0 when unset, and end_date_time is a plain string whose format
        /// nothing here checks.
        /// </summary>
        public int repeat_interval { get; set; }
        public string end_date_time { get; set; }
        public int type { get; set; }
        public string weekly_days { get; set; }
        public int monthly_day { get; set; }
        public int monthly_week_day { get; set; }
        public int monthly_week { get; set; }
    }
    public class spPayload
    {
        public string first_name { get; set; }
        public int duration { get; set; }
        public int type { get; set; }
        public string contractRef { get; set; }
        public int tmCustomerId { get; set; }
        public string zoomUserId { get; set; }
        public string last_name { get; set; }
        /// <summary>
        /// language is an int here but a string in InstantPayload and updateUserLanguage, so the
        /// value must be converted when moving it between these classes.
        /// </summary>
        public int language { get; set; }
        public spSettings settings { get; set; }
        public spRecurrence recurrence { get; set; }
        public string password { get; set; }
        /// <summary>
        /// startTime and timezone are kept as strings and never parsed, so a malformed value passes
        /// through unchanged.
        /// </summary>
        public string startTime { get; set; }
        public string timezone { get; set; }
        public string topic { get; set; }
    }

    public class spSettings
    {
        public bool join_before_host { get; set; }
        public string auto_recording { get; set; }
        public bool waiting_room { get; set; }
        public bool participant_video { get; set; }
        public bool use_pmi { get; set; }
        public bool host_video { get; set; }
        /// <summary>
        /// alternative_hosts is a single string, not a list.
        /// </summary>
        public string alternative_hosts { get; set; }
    }

    public class ApprovedOrDeniedCountriesOrRegions
    {
        public bool enable { get; set; }
    }

    public class BreakoutRoom
    {
        public bool enable { get; set; }
    }

    public class ContinuousMeetingChat
    {
        public bool enable { get; set; }
        public bool auto_add_invited_external_users { get; set; }
        public bool auto_add_meeting_participants { get; set; }
        public string channel_id { get; set; }
    }

    public class QuestionAndAnswer
    {
        public bool enable { get; set; }
    }

    public class SignLanguageInterpretation
    {
        public bool enable { get; set; }
    }


    public class RecurrenceOption
    {
        public string Text { get; set; }
        public int Value { get; set; }
    }

    public class userData
    {
        public string zoomEmail { get; set; }
        public int isInternalPlan { get; set; }
    }

    public class chkUser
    {
        public string message { get; set; }
        /// <summary>
        /// data is null until assigned, so zoomEmail and isInternalPlan can only be read after a
        /// null check.
        /// </summary>
        public userData data { get; set; }
        public bool status{ get; set; }
    }

    public class ChipData
    {
        public bool Status { get; set; }
        public string Email { get; set; }
    }
    public class checkInMeeting
    {
        public bool inMeeting { get; set; }
        public string message { get; set; }
        /// <summary>
        /// meetings stays null until assigned, which is different from an empty list.
        /// </summary>
        public List<currentMeeting> meetings { get; set; }
    }

    public class currentMeeting
    {
    }

    public class ScheduledRes
    {
        public bool status { get; set; }
        public string emailBody { get; set; }
        public ScheduledData data { get; set; }
    }

    public class ScheduledData
    {
        public string joinURL { get; set; }
    }

    public class updateUserLanguage
    {
        public string contractRef { get; set; }
        public string zoomUserId { get; set; }
        public string language { get; set; }
    }
    public class updateUserLanguageRes
    {
        public string message { get; set; }
        public string zoomResponse { get; set; }
    }

    public class OutlookData
    {
        public string Subject { get; set; }
        public string TimeZoneId { get; set; }
        /// <summary>
        /// StartTime is a DateTime with no time zone attached, and TimeZoneId is a separate string,
        /// so the two must be read together to know which zone the time is in.
        /// </summary>
        public DateTime StartTime { get; set; }
        public int DurationMinutes { get; set; }
        public string Location { get; set; }
        public string Body { get; set; }

        // Recurrence properties
        public bool IsRecurring { get; set; }
        public int RecurrenceType { get; set; }
        /// <summary>
        /// When RecurrenceEndDate is never set it holds DateTime.MinValue, so code that reads it
        /// should treat that value as unset.
        /// </summary>
        public DateTime RecurrenceEndDate { get; set; }
        public int RecurrenceInterval { get; set; }

        // For weekly recurrence
        public bool[] WeeklyDays { get; set; }

        // For monthly recurrence
        public int MonthlyDayOfWeek { get; set; }
        public int MonthlyWeekOrder { get; set; }
        /// <summary>
        /// Nothing in the class links UseDayOfMonth to DayOfMonth or to the MonthlyDayOfWeek and
        /// MonthlyWeekOrder pair, so every one of these fields is stored whatever the flag says.
        /// </summary>
        public bool UseDayOfMonth { get; set; }
        public int DayOfMonth { get; set; }
    }
}
