// Время суток
public enum DayTime
{
    Day = 1,
    Sunset = 2,
    Night = 3
}
