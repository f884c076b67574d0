using System;
namespace GS7000
{
    //This class encapsulates the transient status of the G7000 controler. This is status information
    //that is returned with every poll of the controller.

    public class ControllerStatus
    {

        //Controller SN
        public string SN { get; set; }
        //Controller Time Stamp
        public string TS { get; set; }
        //Controller Current Status
        public string CS { get; set; }
        //Controller Grain Selected
        public string GS { get; set; }
        //Controller Firmware Version
        public string FW { get; set; }
        //Controller RHDifferential
        public int DiffD { get; set; }
        //Controller Alarm Flag
        public int alrmF { get; set; }
        //Is Tester Running?
        public int tstF { get; set; }
        //RHOver Day
        public int RHOver { get; set; }
        //RHOver Night
        public int RHOverMin { get; set; }
        //DB temp
        public float DB { get; set; }
        //WB
        public float WB { get; set; }
        //RH
        public float RH { get; set; }
        //SH
        public float SH { get; set; }
        //generalPurge Status
        public int genPrStT { get; set; }
        //genClimbDown Status
        public int genClDnT { get; set; }
        //comma seperated list of grains. The 1st character will represent storage 1.
        //'A' = AUTO mode
        //'R' = Remote mode
        //'O' = Offline mode
        //'F' = Forced grain loaded
        //'N' = Not enabled
        public string grains { get; set; }
        //Storage status array
        public StorageStatus[] strStat = new StorageStatus[24];

        /// <summary>
        /// Defaults stand in until the first poll fills the object, so screens have readable values
        /// instead of nulls or zeros.
        /// </summary>
        public ControllerStatus()
        {
            // Strings start empty rather than null so they can be shown or compared before any
            // data arrives.
            SN = "";
            TS = "";
            CS = "";
            GS = "";
            FW = "";
            DiffD = 0;
            alrmF = 0;
            tstF = 0;
            // Day limit starts five points above the night limit, 85 against 80.
            RHOver = 85;
            RHOverMin = 80;
            DB = 20;
            // Readings start at a plausible climate (20 degrees, 99 RH) rather than zero.
            RH = 99;
            WB = 20;
            SH = 9;
	        genPrStT = 0;
            genClDnT = 0;
            grains = "";
            // Builds all twenty-four storages up front so every index of strStat holds an object
            // before the first poll; code that reads strStat[s] without a null check relies on
            // this.
            for(int s = 0; s < 24; s++)
            {
                StorageStatus st = new StorageStatus();
                // Storage numbers are 1-based, so index 0 holds storage 1 and index 23 holds
                // storage 24.
                st.num = s+1;
                st.name = "";
                st.actvF = 0;
                st.rlyF = 0;
                st.mdeStr = "";
                st.fanHStr = "";
                // Every storage starts with the same settings: RHSP 65, both flow rates 2 and
                // strtD 5.
                st.RHSP = 65;
                st.flwRtC = 2;
                st.flwRtD = 2;
                st.strtD = 5;
                st.gtName = "";
                st.strtW = 0;
                st.strtM = 0;
                // Moisture values start at zero until the controller reports them.
                st.tgtM = 0;
                st.estM = 0;
                st.exDB = 0;
                st.exRH = 0;
                st.exSH = 0;
                strStat[s] = st;
            }

        }

    }

    public class StorageStatus
    {
        //Storage number
        public int num { get; set; }
        //Storage #
        public string name { get; set; }
        //Actv
        public int actvF { get; set; }
        //Rly
        public int rlyF { get; set; }
        //MdeStr
        public string mdeStr { get; set; }
        //FanH
        public string fanHStr { get; set; }
        //ERH
        public int RHSP { get; set; }
        //FlwRtC
        public int flwRtC { get; set; }
        //FlwRtD
        public int flwRtD { get; set; }
        //Sts
        public int strtD { get; set; }
        //Grain name
        public string gtName { get; set; }
        //Start Week
        public int strtW { get; set; }
        //StartM
        public float strtM { get; set; }
        //TargetM
        public float tgtM { get; set; }
        //EstM
        public float estM { get; set; }
        //ExDB
        public float exDB { get; set; }
        //ExRH
        public float exRH { get; set; }
        //ExSH
        public float exSH { get; set; }

    }
}
