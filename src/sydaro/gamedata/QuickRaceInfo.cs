/*
 * Plain holder for five string selections of a quick race, set directly through public fields.
 */
using System;

namespace sydaro.gamedata
{
    public class QuickRaceInfo
    {
        public QuickRaceInfo()
        {
        }

        public String Career;
        public String RaceType;
        public String Environment;
        public String Conditions;
        public String Car;
    }
}
