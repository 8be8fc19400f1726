namespace Assets.Scripts.Service.DateTime
{
    /// <summary>
    /// Days are counted from SUNDAY.
    /// </summary>
    public enum DayOfWeek
    {
        SUNDAY,
        MONDAY,
        TUESDAY,
        WEDNESDAY,
        THURSDAY,
        FRIDAY,
        SATURDAY
    }
}
