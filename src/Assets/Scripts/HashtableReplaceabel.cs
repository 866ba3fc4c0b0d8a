using System.Collections;
/// <summary>
/// Хеш-таблица, которая при добавлении заменяет значение, если ключ уже есть
/// </summary>
public class HashtableReplaceabel : Hashtable
{
    /// <summary>
    /// Добавляет в хеш-таблицу значение
    /// </summary>
    public override void Add(object key, object value)
    {
        if(Contains(key))
        {
            this[key] = value;
        } else
        {
            base.Add(key, value);
        }
    }
}
