namespace FeeImporter.Classes
{
    /// <summary>
    /// The database engine of an install, from windent.ini's DbType (none: Paradox).
    /// </summary>
    public enum DbType
    {
        DbNull,
        Paradox,
        MySql,
        SqlServer,
        Oracle
    }
}
