namespace VLabInteractiveAbility.ActorSystem
{
    /// <summary>
    /// Config of the states and tasks that read no field from their JSON entry.
    /// </summary>
    internal struct ConfigData
    {
    }
}
