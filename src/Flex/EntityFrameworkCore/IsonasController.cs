using System;

namespace Flex.EntityFrameworkCore
{
    /// <summary>
    /// Represents an IsonasController record.
    /// </summary>
    public class IsonasController
    {
        /// <summary>
        /// Most settings start at 0, but a few start elsewhere: Site=1, StrikeTime=10,
        /// IpPort=10001, ReconnectTimeout=15, KeepAlive=45, LogComm=1 and DPSMode=1. A maintainer
        /// relying on "all zero" for a fresh controller would be wrong for these.
        /// </summary>
        public IsonasController()
        {
            // Site starts at 1, not 0, so a new controller belongs to site 1 unless the caller
            // sets it.
            this.Site=1;
            this.ControllerType=0;
            this.NetworkTimeout=0;
            this.LockIsolatorEnabled=0;
            this.TzUnlock=0;
            this.TzEnable=0;
            this.LockdownDisableReader=0;
            this.LockdownDisableRex=0;
            this.LockdownDisableAux=0;
            this.KeypadTimeout=0;
            this.StrikeTime=10;
            this.DisableOnTamper=0;
            this.SerialMode=0;
            this.SerialLength=0;
            this.SerialTimeout=0;
            this.SerialStartByte1=0;
            this.SerialStartByte2=0;
            this.SerialEndByte1=0;
            this.SerialEndByte2=0;
            this.FipsDateCheck=0;
            this.InvertTtlOutputs=0;
            this.TamperSensitivity=0;
            this.TamperBeep=0;
            this.TamperAlarm=0;
            this.AddressMode=0;
            this.ServerMode=0;
            // The default port 10001 applies until IpPort is set.
            this.IpPort=10001;
            this.DoorNumber=0;
            this.KpBacklightOn=0;
            this.KpBacklightDisabled=0;
            this.KpAcceptFirstKey=0;
            this.KpLightTimeout=0;
            this.UseEncryption=0;
            this.HidMode=0;
            this.AuxMode=0;
            this.AccessBeep=0;
            this.DeniedBeep=0;
            this.RexBeep=0;
            this.RexAlarm=0;
            this.DoorAlarm=0;
            this.SecLevel=0;
            this.Priority=0;
            this.HostMacro=0;
            this.Camera=0;
            this.ExcludeFromAlarm=0;
            this.NoLoadHomePage=0;
            this.TimeScheduleSet=0;
            // ReconnectTimeout and KeepAlive are the only timing values given non-zero defaults
            // here.
            this.ReconnectTimeout=15;
            this.KeepAlive=45;
            this.EnableAdvancedIo=0;
            this.AdvioSoDpos=0;
            this.AdvioSoRex=0;
            this.AdvioSoAux=0;
            this.KeypadReqRelay=0;
            this.KeypadReqTtl1=0;
            this.KeypadReqTtl2=0;
            this.KeypadReqTtl12=0;
            this.PulseTimeRelay=0;
            this.PulseTimeTtl1=0;
            this.PulseTimeTtl2=0;
            this.CardFmtId=0;
            this.Confirmed=0;
            this.WiegandInput=0;
            this.StrikeMode=0;
            this.FailSecure=0;
            this.RexStatusOnly=0;
            this.DeCommissioned=0;
            // LogComm and DPSMode are the only flag-like columns that default to 1.
            this.LogComm=1;
            this.RexDisableled=0;
            this.HolidaySet=0;
            this.DPSMode=1;
            this.TzActivateTtl1=0;
            this.TzDeactivateTtl1=0;
            this.Ttl1Status=0;
            this.Ttl1Trigger=0;
            // IpPacketTimeout is not assigned here, so it keeps the CLR default 0. String columns
            // such as ConfigPassword and IpAddress stay null until set.
            this.HeldTime=0;
    }

        /// <summary>
        /// Database column Site in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int Site { get; set; }

        /// <summary>
        /// Database column ID in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int ID { get; set; }

        /// <summary>
        /// Database column ControllerType in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int ControllerType { get; set; }

        /// <summary>
        /// Database column NetworkTimeout in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int NetworkTimeout { get; set; }

        /// <summary>
        /// Database column ConfigPassword in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string ConfigPassword { get; set; }

        /// <summary>
        /// Database column LockIsolatorEnabled in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int LockIsolatorEnabled { get; set; }

        /// <summary>
        /// Database column LockIsolatorCode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string LockIsolatorCode { get; set; }

        /// <summary>
        /// Database column EdkCode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string EdkCode { get; set; }

        /// <summary>
        /// Database column TzUnlock in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TzUnlock { get; set; }

        /// <summary>
        /// Database column TzEnable in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TzEnable { get; set; }

        /// <summary>
        /// Database column LockdownDisableReader in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int LockdownDisableReader { get; set; }

        /// <summary>
        /// Database column LockdownDisableRex in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int LockdownDisableRex { get; set; }

        /// <summary>
        /// Database column LockdownDisableAux in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int LockdownDisableAux { get; set; }

        /// <summary>
        /// Database column KeypadTimeout in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KeypadTimeout { get; set; }

        /// <summary>
        /// Database column StrikeTime in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int StrikeTime { get; set; }

        /// <summary>
        /// Database column DisableOnTamper in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int DisableOnTamper { get; set; }

        /// <summary>
        /// Database column SerialMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialMode { get; set; }

        /// <summary>
        /// Database column SerialLength in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialLength { get; set; }

        /// <summary>
        /// Database column SerialTimeout in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialTimeout { get; set; }

        /// <summary>
        /// Database column SerialStartByte1 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialStartByte1 { get; set; }

        /// <summary>
        /// Database column SerialStartByte2 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialStartByte2 { get; set; }

        /// <summary>
        /// Database column SerialEndByte1 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialEndByte1 { get; set; }

        /// <summary>
        /// Database column SerialEndByte2 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SerialEndByte2 { get; set; }

        /// <summary>
        /// Database column FipsDateCheck in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int FipsDateCheck { get; set; }

        /// <summary>
        /// Database column InvertTtlOutputs in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int InvertTtlOutputs { get; set; }

        /// <summary>
        /// Database column TamperSensitivity in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TamperSensitivity { get; set; }

        /// <summary>
        /// Database column TamperBeep in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TamperBeep { get; set; }

        /// <summary>
        /// Database column TamperAlarm in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TamperAlarm { get; set; }

        /// <summary>
        /// Database column AddressMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int AddressMode { get; set; }

        /// <summary>
        /// Database column IpAddress in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string IpAddress { get; set; }

        /// <summary>
        /// Database column GatewayAddress in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string GatewayAddress { get; set; }

        /// <summary>
        /// Database column SubnetMask in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string SubnetMask { get; set; }

        /// <summary>
        /// Database column MacAddress in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string MacAddress { get; set; }

        /// <summary>
        /// Database column ServerMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int ServerMode { get; set; }

        /// <summary>
        /// Database column Srvacs in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string Srvacs { get; set; }

        /// <summary>
        /// Database column IpPort in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int IpPort { get; set; }

        /// <summary>
        /// Database column DnsAddress in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string DnsAddress { get; set; }

        /// <summary>
        /// Database column DoorNumber in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int DoorNumber { get; set; }

        /// <summary>
        /// Database column KpBacklightOn in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KpBacklightOn { get; set; }

        /// <summary>
        /// Database column KpBacklightDisabled in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KpBacklightDisabled { get; set; }

        /// <summary>
        /// Database column KpAcceptFirstKey in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KpAcceptFirstKey { get; set; }

        /// <summary>
        /// Database column KpLightTimeout in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KpLightTimeout { get; set; }

        /// <summary>
        /// Database column UseEncryption in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int UseEncryption { get; set; }

        /// <summary>
        /// Database column EncryptionKey in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string EncryptionKey { get; set; }

        /// <summary>
        /// Database column HidMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int HidMode { get; set; }

        /// <summary>
        /// Database column AuxMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int AuxMode { get; set; }

        /// <summary>
        /// Database column AccessBeep in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int AccessBeep { get; set; }

        /// <summary>
        /// Database column DeniedBeep in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int DeniedBeep { get; set; }

        /// <summary>
        /// Database column RexBeep in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int RexBeep { get; set; }

        /// <summary>
        /// Database column RexAlarm in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int RexAlarm { get; set; }

        /// <summary>
        /// Database column DoorAlarm in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int DoorAlarm { get; set; }

        /// <summary>
        /// Database column Description in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Database column Name in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Database column HomePage in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string HomePage { get; set; }

        /// <summary>
        /// Database column AlarmText in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string AlarmText { get; set; }

        /// <summary>
        /// Database column AlarmMedia in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string AlarmMedia { get; set; }

        /// <summary>
        /// Database column SecLevel in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int SecLevel { get; set; }

        /// <summary>
        /// Database column Priority in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int Priority { get; set; }

        /// <summary>
        /// Database column HostMacro in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int HostMacro { get; set; }

        /// <summary>
        /// Database column Camera in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int Camera { get; set; }

        /// <summary>
        /// Database column ExcludeFromAlarm in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int ExcludeFromAlarm { get; set; }

        /// <summary>
        /// Database column NoLoadHomePage in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int NoLoadHomePage { get; set; }

        /// <summary>
        /// Database column TimeScheduleSet in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TimeScheduleSet { get; set; }

        /// <summary>
        /// Database column ReconnectTimeout in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int ReconnectTimeout { get; set; }

        /// <summary>
        /// Database column KeepAlive in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KeepAlive { get; set; }

        /// <summary>
        /// Database column IpPacketTimeout in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int IpPacketTimeout { get; set; }

        /// <summary>
        /// Database column EnableAdvancedIo in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int EnableAdvancedIo { get; set; }

        /// <summary>
        /// Database column AdvioSoDpos in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int AdvioSoDpos { get; set; }

        /// <summary>
        /// Database column AdvioSoRex in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int AdvioSoRex { get; set; }

        /// <summary>
        /// Database column AdvioSoAux in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int AdvioSoAux { get; set; }

        /// <summary>
        /// Database column KeypadReqRelay in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KeypadReqRelay { get; set; }

        /// <summary>
        /// Database column KeypadReqTtl1 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KeypadReqTtl1 { get; set; }

        /// <summary>
        /// Database column KeypadReqTtl2 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KeypadReqTtl2 { get; set; }

        /// <summary>
        /// Database column KeypadReqTtl12 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int KeypadReqTtl12 { get; set; }

        /// <summary>
        /// Database column PulseTimeRelay in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int PulseTimeRelay { get; set; }

        /// <summary>
        /// Database column PulseTimeTtl1 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int PulseTimeTtl1 { get; set; }

        /// <summary>
        /// Database column PulseTimeTtl2 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int PulseTimeTtl2 { get; set; }

        /// <summary>
        /// Database column TimeZoneName in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string TimeZoneName { get; set; }

        /// <summary>
        /// Database column HostIpAddress in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string HostIpAddress { get; set; }

        /// <summary>
        /// Database column CardFmtId in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int? CardFmtId { get; set; }

        /// <summary>
        /// Database column Confirmed in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int Confirmed { get; set; }

        /// <summary>
        /// Database column Firmware in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string Firmware { get; set; }

        /// <summary>
        /// Database column WiegandInput in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int WiegandInput { get; set; }

        /// <summary>
        /// Database column StrikeMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int StrikeMode { get; set; }

        /// <summary>
        /// Database column FailSecure in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int FailSecure { get; set; }

        /// <summary>
        /// Database column RexStatusOnly in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int RexStatusOnly { get; set; }

        /// <summary>
        /// Database column DeCommissioned in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int DeCommissioned { get; set; }

        /// <summary>
        /// Database column CPFirmware in table cpodbo.IsonasControllers
        /// </summary>
        public virtual string CPFirmware { get; set; }

        /// <summary>
        /// Database column LogComm in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int LogComm { get; set; }

        /// <summary>
        /// Database column RexDisableled in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int RexDisableled { get; set; }

        /// <summary>
        /// Database column HolidaySet in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int HolidaySet { get; set; }

        /// <summary>
        /// Database column DPSMode in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int DPSMode { get; set; }

        /// <summary>
        /// Database column TzActivateTtl1 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TzActivateTtl1 { get; set; }

        /// <summary>
        /// Database column TzDeactivateTtl1 in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int TzDeactivateTtl1 { get; set; }

        /// <summary>
        /// Database column Ttl1Status in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int Ttl1Status { get; set; }

        /// <summary>
        /// Database column Ttl1Trigger in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int Ttl1Trigger { get; set; }

        /// <summary>
        /// Database column HeldTime in table cpodbo.IsonasControllers
        /// </summary>
        public virtual int HeldTime { get; set; }

        /// <summary>
        /// Database column UniqueKey in table cpodbo.IsonasControllers
        /// </summary>
        public virtual Guid UniqueKey { get; set; }

        /// <summary>
        /// Identity is the pair Site and ID. A controller with the same ID on another site is a
        /// different record.
        /// </summary>
        public override bool Equals(object obj)
        {
            IsonasController p = obj as IsonasController;
            if (p == null)
            {
                return false;
            }
            // Compare keys
            if (this.Site.Equals(p.Site) == false)
            {
                return false;
            }
            if (this.ID.Equals(p.ID) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The hash uses Site and ID, matching Equals. For example, Site=1 and ID=3 give 13*7+1=92,
        /// then 92*7+3=647.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 13;
            hash = hash * 7 + this.Site.GetHashCode();
            hash = hash * 7 + this.ID.GetHashCode();
            return hash;
        }

    }
}
