/*
 * Holds a tank's index, skin, level, upgrade levels and experience as plain integer fields, all
 * starting at zero.
 */
namespace TGServer.Libary
{
    public class TankResurrectionData
    {
        public int tankDataIdx = 0;
        public int skinIdx = 0;
        public int curLEVEL = 0;
        public int curUpgradLevel_DMG = 0;
        public int curUpgradLevel_HP = 0;
        public int curUpgradLevel_RELOAD = 0;
        public int curUpgradLevel_HPREGEN = 0;
        public int curEXP = 0;

        public TankResurrectionData()
        {
            ;
        }

        public override string ToString()
        {
            // The text shows only tankDataIdx, the level and the DMG, HP and RELOAD upgrade
            // levels; skinIdx, HPREGEN and curEXP are not printed.
            string str = @"
            tankDataIdx = {0}
            curLEVEL = {1}
            curUpgradLevel_DMG = {2}
            curUpgradLevel_HP = {3}
            curUpgradLevel_RELOAD = {4}
            ";

            return string.Format(str
                , tankDataIdx
                , curLEVEL
                , curUpgradLevel_DMG
                , curUpgradLevel_HP
                , curUpgradLevel_RELOAD);
        }
    }
}
