namespace RollOfTheScout
{
    /// <summary>
    /// 职业。顺序与 ModConfig.Initialize 绑定各职业的顺序一致。
    /// The numbers travel to clients in the class snapshot and the MilesSoul messages (26), so a
    /// member must never move: new classes go at the end.
    /// </summary>
    public enum ClassType
    {
        None = 0,
        Explorer,
        Leader,
        Logistician,
        Doctor,
        Assassin,
        Pandora,
        Necromancer,
        M,
        Savage,
        Scout,
        StandardBearer,
        Dancer,
        Daihao,
        Saint,
        Mage,
        Challenger,
        MasterChef,
        Cook,
        Pacifist,
        Hamster,
        Firefighter,
        Narcissist,
        LoneWolf,
        Gunner,
        Band,
        MilesSoul,
        Qu,
        Astronaut,
        Langwang,
        Programmer,
        ChaosEnderman,
        Gargoyle,
        Alchemist,
        Trickster,
    }
}
