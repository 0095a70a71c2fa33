public enum Roles
{
    Hunter,
    Victim
}
