/*
 * Holds one body-measurement record: age and creation time, then weight, height, blood pressure,
 * heart rate, body circumferences, body fat, BMI and metabolic figures.
 */
namespace GMA.Models
{
    public class Measurement
    {
        public int id { get; set; }
        public int age { get; set; }
        public string created_at { get; set; }
        /// <summary>
        /// Every value from here down is a string, so any arithmetic needs parsing first; only id
        /// and age are integers.
        /// </summary>
        public string weight { get; set; }
        public string height { get; set; }
        public string blood_pressure_systolic { get; set; }
        public string blood_pressure_diastolic { get; set; }
        public string heart_rate { get; set; }
        public string shoulders { get; set; }
        public string bust { get; set; }
        public string arm { get; set; }
        public string body_fat { get; set; }
        public string body_mass_index { get; set; }
        public string waist { get; set; }
        public string thigh { get; set; }
        public string buttock { get; set; }
        public string metabolic_active_rate { get; set; }
        public string metabolic_baze_rate { get; set; }
        public string metabolic_age { get; set; }
    }
}
