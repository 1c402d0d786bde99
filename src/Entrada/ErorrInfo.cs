/*
 * Carries an error's description and location, defaulting Location to -1 and Description to empty.
 */
using BelneTra.BD;

namespace BelneTra.Entrada
{
    public class ErorrInfo
    {
        public string Description;
        public int Location;

        public ErorrInfo()
        {
            Description = "";
            Location = -1;
        }

        public ErorrInfo(string description)
        {
            Description = description;
            Location = -1;
        }

        public ErorrInfo(string description, int location)
        {
            Description = description;
            Location = location;
        }

        public override string ToString()
        {
            // With Location 5 and Description "Bad date" this returns "5 - Bad date"; an unset
            // location prints as -1.
            return string.Format("{0} - {1}", this.Location, this.Description);
        }
    }
}
