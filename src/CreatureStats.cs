namespace ASADedicatedManager
{
    /// <summary>
    /// The wild base stats of one creature, a row of CreaturesTemplate\CreatureStats.csv.
    /// </summary>
    public class CreatureStats
    {
        public string Creature { get; set; }
        public double HealthWild { get; set; }
        public double StaminaWild { get; set; }
        public double OxygenWild { get; set; }
        public double FoodWild { get; set; }
        public double WeightWild { get; set; }
        public double DamageWild { get; set; }
        public double TorpidityWild { get; set; }
    }
}
