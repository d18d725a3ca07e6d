/*
 * Connects a SIMPL program to the engine object ENG, which keeps users with enrolled finger and
 * card slots, per-user device, day and time settings, and a list of devices. Input events either
 * forward values to ENG or edit the device, user or finger currently loaded into DEVDATA and
 * USERDATA. ENG calls back through delegates registered in FunctionMain to send serial output,
 * scan results, log pages and enroll or sync state. INIT loads ENG once and schedules
 * FNREFRESHDATA, which copies engine data into DATA and rebuilds every list row by row. Saves,
 * deletes and reorders end in that same refresh.
 */
using System;
using System.Linq;
using Crestron.SimplSharp;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;

namespace UserModule_EKEYENGINE_V2_4_1
{
    /// <summary>
    /// Handlers below use both the signal fields and ENG, DATA, USERDATA and DEVDATA without null
    /// checks. All of them must therefore be created by LogosSplusInitialize and
    /// LogosSimplSharpInitialize before any input event or engine callback arrives.
    /// </summary>
    public class UserModuleClass_EKEYENGINE_V2_4_1 : Crestron.Logos.SplusObjects.SplusObject
    {
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        
        /// <summary>
        /// Digital inputs. Those bound with OnDigitalPush act only on the rising edge.
        /// ENCRYPTION_OFF, DEBUG, POLL and TRIPLEENROLLOFF are bound with OnDigitalChange, so they
        /// also act when the level drops to 0.
        /// </summary>
        Crestron.Logos.SplusObjects.DigitalInput INIT;
        Crestron.Logos.SplusObjects.DigitalInput ENCRYPTION_OFF;
        Crestron.Logos.SplusObjects.DigitalInput DEBUG;
        Crestron.Logos.SplusObjects.DigitalInput POLL;
        Crestron.Logos.SplusObjects.DigitalInput REFRESHDATA;
        Crestron.Logos.SplusObjects.DigitalInput CUALLDAY_SET;
        Crestron.Logos.SplusObjects.DigitalInput CUALLDAY_RESET;
        Crestron.Logos.SplusObjects.DigitalInput CUALLDAY_TOG;
        Crestron.Logos.SplusObjects.DigitalInput SAVEUSER;
        Crestron.Logos.SplusObjects.DigitalInput DELETEUSER;
        Crestron.Logos.SplusObjects.DigitalInput REBOOT;
        Crestron.Logos.SplusObjects.DigitalInput SAVEDEVICE;
        Crestron.Logos.SplusObjects.DigitalInput DELETEDEVICE;
        Crestron.Logos.SplusObjects.DigitalInput NEWDEVICE;
        Crestron.Logos.SplusObjects.DigitalInput TRIPLEENROLLOFF;
        Crestron.Logos.SplusObjects.DigitalInput ENROLLFINGER;
        Crestron.Logos.SplusObjects.DigitalInput RESETDEVICE;
        Crestron.Logos.SplusObjects.DigitalInput SAVEFINGER;
        Crestron.Logos.SplusObjects.DigitalInput DELETEFINGER;
        Crestron.Logos.SplusObjects.DigitalInput LOGFIRST;
        Crestron.Logos.SplusObjects.DigitalInput LOGPREV;
        Crestron.Logos.SplusObjects.DigitalInput LOGNEXT;
        Crestron.Logos.SplusObjects.DigitalInput LOGLAST;
        Crestron.Logos.SplusObjects.DigitalInput CANCELALL;
        /// <summary>
        /// A 1-based array of ten relay feedback inputs, elements 1 to 10. They share one change
        /// handler, which finds the element that changed by its index.
        /// </summary>
        InOutArray<Crestron.Logos.SplusObjects.DigitalInput> DEVICERELAY_FB;
        /// <summary>
        /// Analog inputs. Each *_TOG input takes a 1-based bit number and flips that one bit of a
        /// mask. Each *_SET input replaces the whole mask. SELECT* inputs choose a list entry by
        /// index.
        /// </summary>
        Crestron.Logos.SplusObjects.AnalogInput SCANDEVICE;
        Crestron.Logos.SplusObjects.AnalogInput SELECTDEVICE;
        Crestron.Logos.SplusObjects.AnalogInput SELECTUSER;
        Crestron.Logos.SplusObjects.AnalogInput CUDEVICESSET;
        Crestron.Logos.SplusObjects.AnalogInput CUDEVICESTOG;
        Crestron.Logos.SplusObjects.AnalogInput CUDAYSSET;
        Crestron.Logos.SplusObjects.AnalogInput CUDAYSTOG;
        Crestron.Logos.SplusObjects.AnalogInput CUFROMHHMM;
        Crestron.Logos.SplusObjects.AnalogInput CUTOHHMM;
        Crestron.Logos.SplusObjects.AnalogInput SELECTENROLLFINGER;
        Crestron.Logos.SplusObjects.AnalogInput FUNCTIONUNIQUE_MASK;
        Crestron.Logos.SplusObjects.AnalogInput FUNCTIONS_TOG;
        Crestron.Logos.SplusObjects.AnalogInput FUNCTIONS_SET;
        Crestron.Logos.SplusObjects.AnalogInput SELECTFINGER;
        Crestron.Logos.SplusObjects.AnalogInput CDEVICESETIX;
        /// <summary>
        /// RX$ holds up to 1024 characters per change, the size set in LogosSplusInitialize, and is
        /// handed whole to ENG.RX1.
        /// </summary>
        Crestron.Logos.SplusObjects.StringInput RX__DOLLAR__;
        Crestron.Logos.SplusObjects.StringInput USERNAME_EDIT;
        Crestron.Logos.SplusObjects.StringInput DEVICENAME_EDIT;
        Crestron.Logos.SplusObjects.StringInput DEVICESERIAL_EDIT;
        Crestron.Logos.SplusObjects.StringInput DEVICELICENSE_EDIT;
        Crestron.Logos.SplusObjects.StringInput CMD__DOLLAR__;
        /// <summary>
        /// Digital feedback outputs. CURDEVOK and CURUSROK come from the results of the data
        /// holders' setters. CURUSRFINGEROK gates ENROLLFINGER.
        /// </summary>
        Crestron.Logos.SplusObjects.DigitalOutput CURDEVNEW;
        Crestron.Logos.SplusObjects.DigitalOutput CURDEVOK;
        Crestron.Logos.SplusObjects.DigitalOutput CURDEVLICNOK;
        Crestron.Logos.SplusObjects.DigitalOutput CURUSROK;
        Crestron.Logos.SplusObjects.DigitalOutput CUALLDAY_FB;
        Crestron.Logos.SplusObjects.DigitalOutput CURUSRFINGEROK;
        Crestron.Logos.SplusObjects.DigitalOutput SCANISSUCCESS_FB;
        Crestron.Logos.SplusObjects.DigitalOutput SCANISCARD_FB;
        Crestron.Logos.SplusObjects.DigitalOutput LOGHASPREV_FB;
        Crestron.Logos.SplusObjects.DigitalOutput LOGHASNEXT_FB;
        Crestron.Logos.SplusObjects.DigitalOutput FINGERENROLLING_FB;
        Crestron.Logos.SplusObjects.DigitalOutput CARDENROLLING_FB;
        Crestron.Logos.SplusObjects.DigitalOutput SYNC_FB;
        /// <summary>
        /// Analog outputs. Each *_SMUX output carries a 1-based row number. It is written and
        /// processed just before the matching *_MUX string, so downstream logic receives each
        /// string together with its row.
        /// </summary>
        Crestron.Logos.SplusObjects.AnalogOutput DEVICESCAN_FB;
        Crestron.Logos.SplusObjects.AnalogOutput DEVICEITEMS;
        Crestron.Logos.SplusObjects.AnalogOutput FINGERITEMS;
        Crestron.Logos.SplusObjects.AnalogOutput USERITEMS;
        Crestron.Logos.SplusObjects.AnalogOutput CURUSER_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CUDEVICESMASK_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CUFINGERSMASKR_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CUFINGERSELECT_INIT;
        Crestron.Logos.SplusObjects.AnalogOutput CUDAYS_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CUFROMHHMM_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CUTOHHMM_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CURDEVICE_FB;
        Crestron.Logos.SplusObjects.AnalogOutput LICOK_MASK;
        Crestron.Logos.SplusObjects.AnalogOutput FUNCTIONS_SET_FB;
        Crestron.Logos.SplusObjects.AnalogOutput CURFINGER_FB;
        Crestron.Logos.SplusObjects.AnalogOutput DEVICE_SMUX;
        Crestron.Logos.SplusObjects.AnalogOutput USER_SMUX;
        Crestron.Logos.SplusObjects.AnalogOutput FINGER_SMUX;
        Crestron.Logos.SplusObjects.AnalogOutput LOG_SMUX;
        /// <summary>
        /// TX$ receives engine output in pieces of at most 250 characters, written one after
        /// another by FNTX1.
        /// </summary>
        Crestron.Logos.SplusObjects.StringOutput TX__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput LASTSCAN__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput USERNAME_FB;
        Crestron.Logos.SplusObjects.StringOutput FINGERNAME_FB;
        Crestron.Logos.SplusObjects.StringOutput DEVICENAME_FB;
        Crestron.Logos.SplusObjects.StringOutput DEVICESERIAL_FB;
        Crestron.Logos.SplusObjects.StringOutput DEVICELICENSE_FB;
        Crestron.Logos.SplusObjects.StringOutput DEVICESCAN_FB__DOLLAR__;
        Crestron.Logos.SplusObjects.StringOutput DEVICENAME_MUX;
        Crestron.Logos.SplusObjects.StringOutput DEVICESER_MUX;
        Crestron.Logos.SplusObjects.StringOutput USER_MUX;
        Crestron.Logos.SplusObjects.StringOutput FINGER_MUX;
        Crestron.Logos.SplusObjects.StringOutput LOG_MUX;
        Crestron.Logos.SplusObjects.StringOutput CON__DOLLAR__;
        /// <summary>
        /// A 1-based array of ten scan-mask outputs. FNLASTSCAN writes to it only for device
        /// indices 1 to 10.
        /// </summary>
        InOutArray<Crestron.Logos.SplusObjects.AnalogOutput> DEVICESCANMASK;
        /// <summary>
        /// PROGRAMID is passed to ENG.Reboot. DATEFRMT is passed to ENG.Load when INIT runs.
        /// </summary>
        UShortParameter PROGRAMID;
        UShortParameter DATEFRMT;
        /// <summary>
        /// Passes each new CMD$ value to ENG.CmdRX as a plain string. Like every input handler
        /// here, it opens an execution context and sends any exception to ObjectCatchHandler. It
        /// always finishes with ObjectFinallyHandler, so a failing engine call does not leave the
        /// context open.
        /// </summary>
        object CMD__DOLLAR___OnChange_0(object __EventInfo__)
        
            { 
            SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
                __context__.SourceCodeLine = 93;
                ENG . CmdRX ( ( CMD__DOLLAR__ ) . ToString() ) ; 
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__args__); }
            return this;
            
        }
        
    /// <summary>
    /// Engine callback registered as ENG.CsConTX. It copies the engine's string into a local
    /// CrestronString and writes it to CON$. Callbacks open their context with
    /// SplusSimplSharpDelegateThreadStartCode and have a finally but no catch, so an exception
    /// thrown here goes back to the engine's call.
    /// </summary>
    public void FNCONTX ( SimplSharpString STR )
        { 
        CrestronString LOCALSTR;
        LOCALSTR  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 255, this );
        
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 97;
            LOCALSTR  = (CrestronString) ( ((STR ).ToString()).ToString () ) ; 
            __context__.SourceCodeLine = 98;
            CON__DOLLAR__  .UpdateValue ( LOCALSTR  ) ; 
            
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// Engine callback ENG.CsTX1. It cuts the string into consecutive pieces of at most 250
    /// characters and writes each to TX$ in order. Each write replaces the last, so downstream
    /// logic must take the pieces as they arrive.
    /// </summary>
    public void FNTX1 ( SimplSharpString STR )
        { 
        CrestronString LOCALSTR;
        LOCALSTR  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 2048, this );
        UInt16 LEN = 0;
        UInt16 ITEM = 0;
        
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 106;
            LOCALSTR  = (CrestronString) ( ((STR ).ToString()).ToString () ) ; 
            __context__.SourceCodeLine = 107;
            // LEN is the full length. An empty string gives LEN 0, so the loop never runs and TX$
            // is not written.
            LEN = (UInt16) ( Functions.Length( LOCALSTR ) ) ; 
            __context__.SourceCodeLine = 108;
            ITEM = (UInt16) ( 1 ) ; 
            __context__.SourceCodeLine = 109;
            // Mid is 1-based, so ITEM starts at 1 and each piece takes Min(250, LEN - ITEM + 1)
            // characters. For 600 characters, ITEM runs 1, 251 and 501, giving pieces of 250, 250
            // and 100. The loop stops when ITEM reaches 751.
            while ( Functions.TestForTrue  ( ( Functions.BoolToInt (ITEM <= LEN ))  ) ) 
                { 
                __context__.SourceCodeLine = 111;
                TX__DOLLAR__  .UpdateValue ( Functions.Mid ( LOCALSTR ,  (int) ( ITEM ) ,  (int) ( Functions.Min( 250, (LEN - ITEM) + 1 ) ) )  ) ; 
                __context__.SourceCodeLine = 112;
                ITEM = (UInt16) ( (ITEM + 250) ) ; 
                __context__.SourceCodeLine = 109;
                } 
            
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// Engine callback ENG.CsLastScan, reporting a scan. USER goes to LASTSCAN$ and MASK goes to
    /// the scan-mask output of DEVICE. SCANISSUCCESS_FB and SCANISCARD_FB describe the result.
    /// </summary>
    public void FNLASTSCAN ( UInt16 DEVICE , UInt16 MASK , SimplSharpString USER , UInt16 FINGER )
        { 
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 118;
            LASTSCAN__DOLLAR__  .UpdateValue ( ((USER ).ToString()).ToString ()  ) ; 
            __context__.SourceCodeLine = 119;
            // DEVICE must lie from 1 to 10, the size of DEVICESCANMASK. Outside that range only a
            // trace is written. LASTSCAN$ and both flags are still updated.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt ( Functions.TestForTrue ( Functions.BoolToInt (DEVICE > 0 )) && Functions.TestForTrue ( Functions.BoolToInt (DEVICE <= 10 ))) )  ) ) 
                {
                __context__.SourceCodeLine = 120;
                DEVICESCANMASK [ DEVICE]. Value = (ushort) ( MASK ) ; 
                }
            
            else 
                { 
                __context__.SourceCodeLine = 122;
                Trace ( "eKeyEngine.v2.2.FnLastScan deviceIx {0:d} is out of range!!!", DEVICE ) ; 
                } 
            
            __context__.SourceCodeLine = 123;
            // Any nonzero MASK counts as success, so MASK 0 clears SCANISSUCCESS_FB.
            SCANISSUCCESS_FB . Value = (ushort) Functions.BoolToInt( (MASK != 0) ) ; 
            __context__.SourceCodeLine = 124;
            // FINGER 11 is the slot FRNAMES names RFiD, so that value sets SCANISCARD_FB. Values 1
            // to 10 are the finger slots and clear it.
            SCANISCARD_FB . Value = (ushort) Functions.BoolToInt( FINGER == 11 ) ; 
            
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// Engine callback ENG.CsLogEntry. The four LOG* push handlers also call it with the result of
    /// the engine's log navigation. PN is a flag word: bit 1 (value 2) drives LOGHASPREV_FB and bit
    /// 0 (value 1) drives LOGHASNEXT_FB. So PN 3 enables both buttons, PN 2 only previous, and PN 0
    /// neither. All 15 log rows are then rewritten.
    /// </summary>
    public void FNLOGENTRY ( UInt16 PN )
        { 
        UInt16 ITEM = 0;
        
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 129;
            LOGHASPREV_FB . Value = (ushort) Functions.BoolToInt( (PN & 2) != 0 ) ; 
            __context__.SourceCodeLine = 130;
            LOGHASNEXT_FB . Value = (ushort) Functions.BoolToInt( (PN & 1) != 0 ) ; 
            __context__.SourceCodeLine = 131;
            ushort __FN_FORSTART_VAL__1 = (ushort) 1;
            ushort __FN_FOREND_VAL__1 = (ushort) 15;
            int __FN_FORSTEP_VAL__1 = (int)1;
            // For each row from 1 to 15 it sets LOG_SMUX and runs ProcessLogic so the row number
            // reaches downstream logic. It then writes the text from ENG.LogGetLine for that row,
            // wrapped in font markup, to LOG_MUX. It runs ProcessLogic again before the next row
            // changes LOG_SMUX, which keeps each string paired with its row number.
            for ( ITEM  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (ITEM  >= __FN_FORSTART_VAL__1) && (ITEM  <= __FN_FOREND_VAL__1) ) : ( (ITEM  <= __FN_FORSTART_VAL__1) && (ITEM  >= __FN_FOREND_VAL__1) ) ; ITEM  += (ushort)__FN_FORSTEP_VAL__1) 
                { 
                __context__.SourceCodeLine = 133;
                LOG_SMUX . Value = (ushort) ( ITEM ) ; 
                __context__.SourceCodeLine = 134;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 135;
                MakeString ( LOG_MUX , "<FONT size=\"12\" color=\"#c0c0c0\">{0}</FONT>", ENG.LogGetLine( (ushort) ( ITEM ) )) ; 
                __context__.SourceCodeLine = 136;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 131;
                }
            
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// Publishes the current user's finger count, device mask and a mask of free slots, then
    /// proposes a free slot in CUFINGERSELECT_INIT. FingerMask holds bit n-1 for slot n. XOR with
    /// 2047 (bits 0 to 10) inverts those eleven bits, so FMASK has a bit set for each slot that is
    /// not enrolled.
    /// </summary>
    private void SETFINGERMASK (  SplusExecutionContext __context__ )
        { 
        UInt16 FPOS = 0;
        UInt16 FMASK = 0;
        
        
        __context__.SourceCodeLine = 142;
        FINGERITEMS . Value = (ushort) ( USERDATA.Count ) ; 
        __context__.SourceCodeLine = 143;
        CUDEVICESMASK_FB . Value = (ushort) ( USERDATA.DeviceMask ) ; 
        __context__.SourceCodeLine = 144;
        FMASK = (UInt16) ( (2047 ^ USERDATA.FingerMask) ) ; 
        __context__.SourceCodeLine = 145;
        CUFINGERSMASKR_FB . Value = (ushort) ( FMASK ) ; 
        __context__.SourceCodeLine = 147;
        ushort __FN_FORSTART_VAL__1 = (ushort) 1;
        ushort __FN_FOREND_VAL__1 = (ushort) 5;
        int __FN_FORSTEP_VAL__1 = (int)1;
        // The search moves outward from slots 6 and 5, which FRNAMES names Right Thumb and Left
        // Thumb. At step FPOS it first tests 16 rotated left by FPOS, which is bit 4+FPOS, meaning
        // slot 5+FPOS. It then tests 32 rotated right by FPOS, which is bit 5-FPOS, meaning slot
        // 6-FPOS. The order is slots 6, 5, 7, 4, 8, 3, 9, 2, 10, 1, and the first free slot wins.
        for ( FPOS  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (FPOS  >= __FN_FORSTART_VAL__1) && (FPOS  <= __FN_FOREND_VAL__1) ) : ( (FPOS  <= __FN_FORSTART_VAL__1) && (FPOS  >= __FN_FOREND_VAL__1) ) ; FPOS  += (ushort)__FN_FORSTEP_VAL__1) 
            { 
            __context__.SourceCodeLine = 149;
            // Bit 10, slot 11, is never tested. If all ten finger slots are enrolled, neither test
            // succeeds and CUFINGERSELECT_INIT keeps its earlier value.
            if ( Functions.TestForTrue  ( ( FMASK & Functions.RotateLeft( (ushort)(16) , (ushort)(FPOS )))  ) ) 
                { 
                __context__.SourceCodeLine = 151;
                CUFINGERSELECT_INIT . Value = (ushort) ( (5 + FPOS) ) ; 
                __context__.SourceCodeLine = 152;
                return ; 
                } 
            
            __context__.SourceCodeLine = 154;
            // Example: FingerMask 32 (only slot 6 enrolled) gives FMASK 2015. At FPOS 1, bit 5 is
            // clear, so the first test fails. Bit 4 is set, so slot 6 - 1 = 5 is proposed.
            if ( Functions.TestForTrue  ( ( FMASK & Functions.RotateRight( (ushort)(32) , (ushort)(FPOS )))  ) ) 
                { 
                __context__.SourceCodeLine = 156;
                CUFINGERSELECT_INIT . Value = (ushort) ( (6 - FPOS) ) ; 
                __context__.SourceCodeLine = 157;
                return ; 
                } 
            
            __context__.SourceCodeLine = 147;
            }
        
        
        }
        
    /// <summary>
    /// Engine callback ENG.CsEnrollChange. A nonzero STATE marks enrollment as running.
    /// W_CURFINGER, the slot picked through SELECTENROLLFINGER, decides which flag is set: slot 11
    /// sets CARDENROLLING_FB and any other slot sets FINGERENROLLING_FB.
    /// </summary>
    public void FNENROLLCHANGE ( UInt16 STATE )
        { 
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 163;
            if ( Functions.TestForTrue  ( ( STATE)  ) ) 
                { 
                __context__.SourceCodeLine = 165;
                FINGERENROLLING_FB . Value = (ushort) Functions.BoolToInt( W_CURFINGER != 11 ) ; 
                __context__.SourceCodeLine = 166;
                CARDENROLLING_FB . Value = (ushort) Functions.BoolToInt( W_CURFINGER == 11 ) ; 
                } 
            
            else 
                { 
                // STATE 0 clears both flags and calls USERDATA.SetFingers before SETFINGERMASK.
                // The masks and the proposed next slot are therefore read after that call.
                __context__.SourceCodeLine = 170;
                FINGERENROLLING_FB . Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 171;
                CARDENROLLING_FB . Value = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 172;
                USERDATA . SetFingers ( ) ; 
                __context__.SourceCodeLine = 173;
                SETFINGERMASK (  __context__  ) ; 
                } 
            
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// Engine callback ENG.CsDeviceSyncChange. It copies STATE unchanged to SYNC_FB.
    /// </summary>
    public void FNDEVICESYNCCHANGE ( UInt16 STATE )
        { 
        try
        {
            SplusExecutionContext __context__ = SplusSimplSharpDelegateThreadStartCode();
            
            __context__.SourceCodeLine = 176;
            SYNC_FB . Value = (ushort) ( STATE ) ; 
            
        }
        finally { ObjectFinallyHandler(); }
        }
        
    /// <summary>
    /// A push on REBOOT calls ENG.Reboot with the PROGRAMID parameter.
    /// </summary>
    object REBOOT_OnPush_1 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 177;
            ENG . Reboot ( (ushort)( PROGRAMID  .Value ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// A push on CANCELALL calls ENG.DeviceCancelActions with 0.
    /// </summary>
    object CANCELALL_OnPush_2 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 178;
            ENG . DeviceCancelActions ( (ushort)( 0 ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Each of the four log push handlers has the engine move its log position. It feeds the
    /// returned flag word to FNLOGENTRY, which updates the previous/next flags and all 15 rows.
    /// </summary>
    object LOGFIRST_OnPush_3 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 179;
            FNLOGENTRY ( (ushort)( ENG.LogEntryFirst() ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object LOGPREV_OnPush_4 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 180;
            FNLOGENTRY ( (ushort)( ENG.LogEntryPrev() ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object LOGNEXT_OnPush_5 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 181;
            FNLOGENTRY ( (ushort)( ENG.LogEntryNext() ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object LOGLAST_OnPush_6 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 182;
            FNLOGENTRY ( (ushort)( ENG.LogEntryLast() ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Handles all ten DEVICERELAY_FB inputs. GetLastModifiedArrayIndex gives the 1-based index of
    /// the element that changed. That index and the element's new level, 0 or 1, go to
    /// ENG.SetRelayFB. The binding is OnDigitalChange, so both rising and falling edges are
    /// reported.
    /// </summary>
    object DEVICERELAY_FB_OnChange_7 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            UInt16 __SPLS_TMPVAR__WAITLABEL_1___lastModifiedArrayIndex = 0;
            __context__.SourceCodeLine = 183;
            __SPLS_TMPVAR__WAITLABEL_1___lastModifiedArrayIndex = (ushort) ( Functions.GetLastModifiedArrayIndex( __args__ ) ) ; 
            __context__.SourceCodeLine = 183;
            ENG . SetRelayFB ( (ushort)( __SPLS_TMPVAR__WAITLABEL_1___lastModifiedArrayIndex ) ,  (ushort)( DEVICERELAY_FB[ __SPLS_TMPVAR__WAITLABEL_1___lastModifiedArrayIndex ] .Value) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Copies the analog value straight into ENG.FunctionUnique_mask. No feedback output reflects
    /// it.
    /// </summary>
    object FUNCTIONUNIQUE_MASK_OnChange_8 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 184;
            ENG . FunctionUnique_mask = (ushort) ( FUNCTIONUNIQUE_MASK  .UshortValue ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Selects a finger entry of the current user by index, then republishes its index, name and
    /// function mask. CURFINGER_FB is read back from USERDATA.FingerIx rather than copied from
    /// FINGERIX, so it shows the index USERDATA kept. SETCURUSER calls this with 0 on every user
    /// change.
    /// </summary>
    private void SETCURFINGER (  SplusExecutionContext __context__, UInt16 FINGERIX )
        { 
        
        __context__.SourceCodeLine = 187;
        USERDATA . FingerIx = (ushort) ( FINGERIX ) ; 
        __context__.SourceCodeLine = 188;
        CURFINGER_FB . Value = (ushort) ( USERDATA.FingerIx ) ; 
        __context__.SourceCodeLine = 189;
        FINGERNAME_FB  .UpdateValue ( USERDATA . GetFingerName ( )  ) ; 
        __context__.SourceCodeLine = 190;
        FUNCTIONS_SET_FB . Value = (ushort) ( USERDATA.GetFunctionMask() ) ; 
        
        }
        
    /// <summary>
    /// SELECTFINGER selects a finger entry directly by its analog value.
    /// </summary>
    object SELECTFINGER_OnChange_9 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 192;
            SETCURFINGER (  __context__ , (ushort)( SELECTFINGER  .UshortValue )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// SAVEFINGER has USERDATA store the current finger entry. No outputs are refreshed here, so
    /// feedback changes only on the next selection or refresh.
    /// </summary>
    object SAVEFINGER_OnPush_10 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 193;
            USERDATA . SaveFinger ( ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Stores a function mask on the current finger entry. It then reads the mask back for
    /// FUNCTIONS_SET_FB, so the feedback shows what USERDATA holds rather than the value requested.
    /// Both FUNCTIONS_TOG and FUNCTIONS_SET go through here.
    /// </summary>
    private void SETFUNCTIONMASK (  SplusExecutionContext __context__, UInt16 MASK )
        { 
        
        __context__.SourceCodeLine = 194;
        USERDATA . SetFunctionMask ( (ushort)( MASK) ) ; 
        __context__.SourceCodeLine = 194;
        FUNCTIONS_SET_FB . Value = (ushort) ( USERDATA.GetFunctionMask() ) ; 
        
        }
    /// <summary>
    /// FUNCTIONS_TOG flips one function bit: a value n from 1 to 16 flips bit n-1 of the current
    /// mask. Example: mask 5 with TOG 2 gives 5 XOR 2 = 7, and TOG 2 again gives 5.
    /// </summary>
    object FUNCTIONS_TOG_OnChange_11 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            UInt16 TOG = 0;
            
            
            __context__.SourceCodeLine = 198;
            TOG = (UInt16) ( FUNCTIONS_TOG  .UshortValue ) ; 
            __context__.SourceCodeLine = 199;
            // Values 0 and above 16 are ignored. A 16-bit mask has only bits 0 to 15, and 0 has no
            // bit to map to.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (TOG == 0 ) | Functions.BoolToInt ( TOG > 16 ))  ) ) 
                {
                __context__.SourceCodeLine = 199;
                return this;
                }
            
            __context__.SourceCodeLine = 200;
            SETFUNCTIONMASK (  __context__ , (ushort)( (USERDATA.GetFunctionMask() ^ Functions.RotateLeft( (ushort)(1) , (ushort)((TOG - 1))))) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// FUNCTIONS_SET replaces the whole function mask with its analog value.
    /// </summary>
    object FUNCTIONS_SET_OnChange_12 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 202;
            SETFUNCTIONMASK (  __context__ , (ushort)( FUNCTIONS_SET  .UshortValue )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Mirrors the ENCRYPTION_OFF level into ENG.Encryption_off on both edges.
    /// </summary>
    object ENCRYPTION_OFF_OnChange_13 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 203;
            ENG . Encryption_off = (ushort) ( ENCRYPTION_OFF  .Value ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Mirrors the DEBUG level into ENG.Trace on both edges.
    /// </summary>
    object DEBUG_OnChange_14 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 204;
            ENG . Trace ( (ushort)( DEBUG  .Value ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Forwards each RX$ change whole to ENG.RX1.
    /// </summary>
    object RX__DOLLAR___OnChange_15 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 205;
            ENG . RX1 ( ( RX__DOLLAR__ ) . ToString() ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Both edges of POLL call ENG.DevicePoll with 0 and the new level, so the engine sees the rise
    /// and the fall.
    /// </summary>
    object POLL_OnChange_16 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 206;
            ENG . DevicePoll ( (ushort)( 0 ), (ushort)( POLL  .Value ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Sets the engine's scan device, then reads ENG.ScanDevice and ENG.ScanDeviceName back for the
    /// two feedback outputs. The feedback therefore shows the engine's value, not the raw input.
    /// </summary>
    object SCANDEVICE_OnChange_17 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 207;
            ENG . ScanDevice = (ushort) ( SCANDEVICE  .UshortValue ) ; 
                __context__.SourceCodeLine = 207;
            DEVICESCAN_FB . Value = (ushort) ( ENG.ScanDevice ) ; 
                __context__.SourceCodeLine = 207;
            DEVICESCAN_FB__DOLLAR__  .UpdateValue ( ENG . ScanDeviceName  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// CURUSRFINGEROK is high only when three things hold: an enroll slot is chosen (W_CURFINGER
    /// nonzero), the current user is OK, and at least one device is listed. It reads the CURUSROK
    /// output, so callers must write CURUSROK first, as SETCURUSER and the user name handler do.
    /// </summary>
    private void SETCURUSRFINGEROK (  SplusExecutionContext __context__ )
        { 
        
        __context__.SourceCodeLine = 208;
        CURUSRFINGEROK . Value = (ushort) Functions.BoolToInt( Functions.TestForTrue ( Functions.BoolToInt (W_CURFINGER != 0 )) && Functions.TestForTrue ( CURUSROK .Value) && Functions.TestForTrue ( Functions.BoolToInt (W_DEVICEITEMS != 0 ))) ; 
        
        }
        
    /// <summary>
    /// Records the enroll slot chosen on the panel and reevaluates CURUSRFINGEROK. It then shows
    /// that slot's name from FRNAMES, where 1 to 10 are fingers and 11 is RFiD. Slot 0 shows the
    /// empty name and keeps enrolling disabled.
    /// </summary>
    object SELECTENROLLFINGER_OnChange_18 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 209;
            W_CURFINGER = (UInt16) ( SELECTENROLLFINGER  .UshortValue ) ; 
                __context__.SourceCodeLine = 209;
            SETCURUSRFINGEROK (  __context__  ) ; 
                __context__.SourceCodeLine = 209;
            FINGERNAME_FB  .UpdateValue ( FRNAMES [ W_CURFINGER ]  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// TRIPLEENROLLOFF is inverted: a high input sets ENG.TripleEnroll to 0 and a low input sets it
    /// to 1, on either edge.
    /// </summary>
    object TRIPLEENROLLOFF_OnChange_19 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 210;
            ENG . TripleEnroll = (ushort) ( Functions.Not( TRIPLEENROLLOFF  .Value ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Starts enrollment only while CURUSRFINGEROK is high. USERDATA.EnrollFinger takes a 0-based
    /// slot, so W_CURFINGER 1 to 11 becomes 0 to 10. The guard means W_CURFINGER is nonzero here,
    /// so the subtraction cannot wrap. Progress comes back later through FNENROLLCHANGE.
    /// </summary>
    object ENROLLFINGER_OnPush_20 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 211;
            if ( Functions.TestForTrue  ( ( Functions.Not( CURUSRFINGEROK .Value ))  ) ) 
                {
                __context__.SourceCodeLine = 211;
                return this;
                }
            
            __context__.SourceCodeLine = 211;
            USERDATA . EnrollFinger ( ref DATA , (ushort)( (W_CURFINGER - 1) ) ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Writes the all-day flag to USERDATA and echoes the stored value to CUALLDAY_FB. The set,
    /// reset and toggle pushes all use it.
    /// </summary>
    private void SETALLDAY (  SplusExecutionContext __context__, UInt16 VAL )
        { 
        
        __context__.SourceCodeLine = 216;
        USERDATA . AllDay = (ushort) ( VAL ) ; 
        __context__.SourceCodeLine = 217;
        CUALLDAY_FB . Value = (ushort) ( USERDATA.AllDay ) ; 
        
        }
        
    object CUALLDAY_SET_OnPush_21 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 219;
            SETALLDAY (  __context__ , (ushort)( 1 )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object CUALLDAY_RESET_OnPush_22 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 220;
            SETALLDAY (  __context__ , (ushort)( 0 )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object CUALLDAY_TOG_OnPush_23 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 221;
            // The toggle uses XOR with 1, so 0 becomes 1 and 1 becomes 0.
            SETALLDAY (  __context__ , (ushort)( (1 ^ USERDATA.AllDay) )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Copies the edited device name into a 20-character string and passes it to DEVDATA.SetName.
    /// The result of SetName becomes CURDEVOK, and the name is echoed to DEVICENAME_FB.
    /// </summary>
    object DEVICENAME_EDIT_OnChange_24 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            CrestronString SNAME;
            SNAME  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 20, this );
            
            
            __context__.SourceCodeLine = 225;
            SNAME  .UpdateValue ( DEVICENAME_EDIT  ) ; 
            __context__.SourceCodeLine = 226;
            CURDEVOK . Value = (ushort) ( DEVDATA.SetName( ((SNAME ).ToString()).ToString () ) ) ; 
            __context__.SourceCodeLine = 227;
            DEVICENAME_FB  .UpdateValue ( SNAME  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object DEVICESERIAL_EDIT_OnChange_25 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            CrestronString SSER;
            SSER  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 20, this );
            
            
            __context__.SourceCodeLine = 232;
            SSER  .UpdateValue ( DEVICESERIAL_EDIT  ) ; 
            __context__.SourceCodeLine = 233;
            // Serial edits are accepted only while the current device is new and the text is at
            // most 14 characters, the size of the input. When accepted, CURDEVOK takes the result
            // of DEVDATA.SetSer and the text is echoed. Otherwise nothing changes, so a stored
            // device keeps its loaded serial.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (Functions.TestForTrue ( DEVDATA.IsNew ) && Functions.TestForTrue ( Functions.BoolToInt (Functions.Length( SSER ) <= 14 ))))  ) ) 
                { 
                __context__.SourceCodeLine = 235;
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt (Functions.Length( SSER ) <= 14 ))  ) ) 
                    { 
                    __context__.SourceCodeLine = 236;
                    CURDEVOK . Value = (ushort) ( DEVDATA.SetSer( ((SSER ).ToString()).ToString () ) ) ; 
                    } 
                
                __context__.SourceCodeLine = 237;
                DEVICESERIAL_FB  .UpdateValue ( SSER  ) ; 
                } 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object DEVICELICENSE_EDIT_OnChange_26 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            CrestronString SLIC;
            SLIC  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 20, this );
            
            
            __context__.SourceCodeLine = 243;
            SLIC  .UpdateValue ( DEVICELICENSE_EDIT  ) ; 
            __context__.SourceCodeLine = 244;
            // License edits are taken only while DEVDATA.LicOK is false and the text is at most 16
            // characters. Each such text is echoed to DEVICELICENSE_FB. Only a full 16-character
            // text is written to DEVDATA.Lic, so partial typing shows on the panel without
            // changing the device.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (Functions.TestForTrue ( Functions.Not( DEVDATA.LicOK ) ) && Functions.TestForTrue ( Functions.BoolToInt (Functions.Length( SLIC ) <= 16 ))))  ) ) 
                { 
                __context__.SourceCodeLine = 246;
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt (Functions.Length( SLIC ) == 16))  ) ) 
                    { 
                    __context__.SourceCodeLine = 247;
                    DEVDATA . Lic = ((SLIC ).ToString()).ToString () ; 
                    } 
                
                __context__.SourceCodeLine = 248;
                DEVICELICENSE_FB  .UpdateValue ( SLIC  ) ; 
                } 
            
            __context__.SourceCodeLine = 250;
            // CURDEVOK is recomputed from DEVDATA.IsValidDevice on every change, whether or not
            // the text was taken.
            CURDEVOK . Value = (ushort) ( DEVDATA.IsValidDevice ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Sends the edited user name to USERDATA.SetName, whose result sets CURUSROK. CURUSRFINGEROK
    /// is reevaluated after that write because it reads CURUSROK.
    /// </summary>
    object USERNAME_EDIT_OnChange_27 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            CrestronString SNAME;
            SNAME  = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 20, this );
            
            
            __context__.SourceCodeLine = 255;
            SNAME  .UpdateValue ( USERNAME_EDIT  ) ; 
            __context__.SourceCodeLine = 256;
            CURUSROK . Value = (ushort) ( USERDATA . SetName ( ((SNAME ).ToString()).ToString () )  ) ; 
            __context__.SourceCodeLine = 257;
            SETCURUSRFINGEROK (  __context__  ) ; 
            __context__.SourceCodeLine = 258;
            USERNAME_FB  .UpdateValue ( SNAME  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Loads device IX from DATA into DEVDATA and republishes its fields. IX is clamped to
    /// W_DEVICEITEMS, so with 4 devices a request for 7 loads device 4. IX 0 passes through;
    /// NEWDEVICE and FNREFRESHDATA use it. CURDEVICE_FB comes from DEVDATA.DeviceIx, the index
    /// DEVDATA settled on.
    /// </summary>
    private void SETCURDEVICE (  SplusExecutionContext __context__, UInt16 IX )
        { 
        
        __context__.SourceCodeLine = 263;
        DEVDATA . SetData ( (ushort)( Functions.Min( IX, W_DEVICEITEMS )) , ref DATA ) ; 
        __context__.SourceCodeLine = 265;
        CURDEVICE_FB . Value = (ushort) ( DEVDATA.DeviceIx ) ; 
        __context__.SourceCodeLine = 266;
        DEVICENAME_FB  .UpdateValue ( DEVDATA . Name  ) ; 
        __context__.SourceCodeLine = 267;
        DEVICESERIAL_FB  .UpdateValue ( DEVDATA . Ser  ) ; 
        __context__.SourceCodeLine = 268;
        DEVICELICENSE_FB  .UpdateValue ( DEVDATA . Lic  ) ; 
        __context__.SourceCodeLine = 269;
        // CURDEVLICNOK is the inverse of LicOK.
        CURDEVLICNOK . Value = (ushort) ( Functions.Not( DEVDATA.LicOK ) ) ; 
        __context__.SourceCodeLine = 270;
        // CURDEVOK is cleared on every selection and becomes high again only through an edit
        // handler.
        CURDEVOK . Value = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 271;
        CURDEVNEW . Value = (ushort) ( DEVDATA.IsNew ) ; 
        
        }
        
    /// <summary>
    /// Loads user IX from DATA into USERDATA and republishes everything the panel shows for that
    /// user. IX is first clamped to W_USERITEMS. SetData returns a user id. An id of 0 means no
    /// user was loaded, so W_CURUSERIX and CURUSROK become 0. Any other id keeps IX as the current
    /// index and sets CURUSROK.
    /// </summary>
    private void SETCURUSER (  SplusExecutionContext __context__, UInt16 IX )
        { 
        UInt16 FIX = 0;
        
        
        __context__.SourceCodeLine = 276;
        IX = (ushort) ( Functions.Min( IX, W_USERITEMS ) ) ; 
        __context__.SourceCodeLine = 277;
        W_CURUSERID = (uint) ( USERDATA.SetData( (ushort)( IX ) , ref DATA ) ) ; 
        __context__.SourceCodeLine = 278;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (W_CURUSERID == 0 ))  ) ) 
            { 
            __context__.SourceCodeLine = 280;
            W_CURUSERIX = (ushort) ( 0 ) ; 
            __context__.SourceCodeLine = 281;
            CURUSROK . Value = (ushort) ( 0 ) ; 
            } 
        
        else 
            { 
            __context__.SourceCodeLine = 285;
            W_CURUSERIX = (ushort) ( IX ) ; 
            __context__.SourceCodeLine = 286;
            CURUSROK . Value = (ushort) ( 1 ) ; 
            } 
        
        __context__.SourceCodeLine = 288;
        // The finger selection is reset to entry 0. CURUSRFINGEROK is reevaluated only after
        // CURUSROK has its new value.
        SETCURFINGER (  __context__ , (ushort)( 0 )) ; 
        __context__.SourceCodeLine = 289;
        SETCURUSRFINGEROK (  __context__  ) ; 
        __context__.SourceCodeLine = 290;
        CURUSER_FB . Value = (ushort) ( W_CURUSERIX ) ; 
        __context__.SourceCodeLine = 291;
        // CUFINGERSELECT_INIT is first set to 11 and processed. SETFINGERMASK below replaces it
        // with the nearest free finger slot if one exists; otherwise 11, the RFiD slot, remains.
        CUFINGERSELECT_INIT . Value = (ushort) ( 11 ) ; 
        __context__.SourceCodeLine = 292;
        Functions.ProcessLogic ( ) ; 
        __context__.SourceCodeLine = 294;
        USERNAME_FB  .UpdateValue ( USERDATA . Name  ) ; 
        __context__.SourceCodeLine = 295;
        SETFINGERMASK (  __context__  ) ; 
        __context__.SourceCodeLine = 297;
        CUALLDAY_FB . Value = (ushort) ( USERDATA.AllDay ) ; 
        __context__.SourceCodeLine = 298;
        CUDAYS_FB . Value = (ushort) ( USERDATA.DaysFlag ) ; 
        __context__.SourceCodeLine = 299;
        CUFROMHHMM_FB . Value = (ushort) ( USERDATA.FromHHMM ) ; 
        __context__.SourceCodeLine = 300;
        CUTOHHMM_FB . Value = (ushort) ( USERDATA.ToHHMM ) ; 
        __context__.SourceCodeLine = 302;
        // Lists the user's enrolled entries in rows 1 to Count. Each row writes FINGER_SMUX,
        // processes logic, then writes the slot name and the GetDate text to FINGER_MUX. FingerID
        // is 0-based while FRNAMES is 1-based, so FingerID 5 shows Right Thumb and FingerID 10
        // shows RFiD. A user with Count 0 gets no rows.
        if ( Functions.TestForTrue  ( ( USERDATA.Count)  ) ) 
            { 
            __context__.SourceCodeLine = 304;
            ushort __FN_FORSTART_VAL__1 = (ushort) 1;
            ushort __FN_FOREND_VAL__1 = (ushort) ( USERDATA.Count );
            int __FN_FORSTEP_VAL__1 = (int)1;
            for ( FIX  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (FIX  >= __FN_FORSTART_VAL__1) && (FIX  <= __FN_FOREND_VAL__1) ) : ( (FIX  <= __FN_FORSTART_VAL__1) && (FIX  >= __FN_FOREND_VAL__1) ) ; FIX  += (ushort)__FN_FORSTEP_VAL__1) 
                { 
                __context__.SourceCodeLine = 306;
                FINGER_SMUX . Value = (ushort) ( FIX ) ; 
                __context__.SourceCodeLine = 307;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 308;
                MakeString ( FINGER_MUX , "<FONT size=\"20\" color=\"#ffffff\">{0}<BR></FONT><FONT size=\"12\">{1}</FONT>", FRNAMES [ USERDATA.Fingers[ (int)( (FIX - 1) ) ].FingerID + 1 ], USERDATA.Fingers[ (int)( (FIX - 1) ) ].GetDate()) ; 
                __context__.SourceCodeLine = 313;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 304;
                }
            
            } 
        
        
        }
        
    /// <summary>
    /// Deletes the current finger entry, then reloads the same user index. The finger list, masks
    /// and proposed slot then reflect the deletion.
    /// </summary>
    object DELETEFINGER_OnPush_28 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 317;
            USERDATA . DeleteFinger ( ) ; 
                __context__.SourceCodeLine = 317;
            SETCURUSER (  __context__ , (ushort)( W_CURUSERIX )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Reloads DATA from ENG and rebuilds every list. The current device and user are reset first.
    /// Both calls pass 0, and Min with 0 is 0, so the clamps give index 0 whatever the counts held
    /// before this refresh.
    /// </summary>
    private void FNREFRESHDATA (  SplusExecutionContext __context__ )
        { 
        UInt16 DIX = 0;
        UInt16 UIX = 0;
        
        
        __context__.SourceCodeLine = 322;
        DATA . SetData ( ref ENG ) ; 
        __context__.SourceCodeLine = 323;
        SETCURDEVICE (  __context__ , (ushort)( 0 )) ; 
        __context__.SourceCodeLine = 324;
        SETCURUSER (  __context__ , (ushort)( 0 )) ; 
        __context__.SourceCodeLine = 325;
        // Lists are capped at 10 devices, matching the ten DEVICERELAY_FB and DEVICESCANMASK
        // elements, and at 100 users. Entries in DATA beyond those counts are not shown.
        W_DEVICEITEMS = (ushort) ( Functions.Min( 10, DATA.DeviceCount ) ) ; 
        __context__.SourceCodeLine = 326;
        W_USERITEMS = (ushort) ( Functions.Min( 100, DATA.UserCount ) ) ; 
        __context__.SourceCodeLine = 327;
        DEVICEITEMS . Value = (ushort) ( W_DEVICEITEMS ) ; 
        __context__.SourceCodeLine = 328;
        DEVICESCAN_FB . Value = (ushort) ( ENG.ScanDevice ) ; 
        __context__.SourceCodeLine = 329;
        DEVICESCAN_FB__DOLLAR__  .UpdateValue ( ENG . ScanDeviceName  ) ; 
        __context__.SourceCodeLine = 330;
        USERITEMS . Value = (ushort) ( W_USERITEMS ) ; 
        __context__.SourceCodeLine = 331;
        // ProcessLogic lets the new counts and scan feedback reach downstream logic before any row
        // is written.
        Functions.ProcessLogic ( ) ; 
        __context__.SourceCodeLine = 332;
        if ( Functions.TestForTrue  ( ( W_DEVICEITEMS)  ) ) 
            { 
            __context__.SourceCodeLine = 334;
            ushort __FN_FORSTART_VAL__1 = (ushort) 1;
            ushort __FN_FOREND_VAL__1 = (ushort) ( W_DEVICEITEMS );
            int __FN_FORSTEP_VAL__1 = (int)1;
            // For each device row it sets DEVICE_SMUX, processes, and writes the name. It then
            // writes the serial followed by either the version or an unlicensed mark. Bit DIX-1 of
            // DATA.LicMask marks device DIX as licensed. With LicMask 5, devices 1 and 3 show
            // their version and device 2 shows ***UNLICENSED***.
            for ( DIX  = __FN_FORSTART_VAL__1; (__FN_FORSTEP_VAL__1 > 0)  ? ( (DIX  >= __FN_FORSTART_VAL__1) && (DIX  <= __FN_FOREND_VAL__1) ) : ( (DIX  <= __FN_FORSTART_VAL__1) && (DIX  >= __FN_FOREND_VAL__1) ) ; DIX  += (ushort)__FN_FORSTEP_VAL__1) 
                { 
                __context__.SourceCodeLine = 336;
                DEVICE_SMUX . Value = (ushort) ( DIX ) ; 
                __context__.SourceCodeLine = 337;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 338;
                DEVICENAME_MUX  .UpdateValue ( DATA . Devices [ DIX - 1 ] . Name  ) ; 
                __context__.SourceCodeLine = 339;
                if ( Functions.TestForTrue  ( ( DATA.LicMask & Functions.RotateLeft( (ushort)(1) , (ushort)((DIX - 1))))  ) ) 
                    { 
                    __context__.SourceCodeLine = 340;
                    DEVICESER_MUX  .UpdateValue ( DATA . Devices [ DIX - 1 ] . Ser + "<br>" + DATA . Devices [ DIX - 1 ] . Version  ) ; 
                    } 
                
                else 
                    { 
                    __context__.SourceCodeLine = 342;
                    DEVICESER_MUX  .UpdateValue ( DATA . Devices [ DIX - 1 ] . Ser + "<br>***UNLICENSED***"  ) ; 
                    } 
                
                __context__.SourceCodeLine = 343;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 334;
                }
            
            } 
        
        __context__.SourceCodeLine = 346;
        // The whole license mask is also published as one value.
        LICOK_MASK . Value = (ushort) ( DATA.LicMask ) ; 
        __context__.SourceCodeLine = 347;
        if ( Functions.TestForTrue  ( ( W_USERITEMS)  ) ) 
            { 
            __context__.SourceCodeLine = 349;
            ushort __FN_FORSTART_VAL__2 = (ushort) 1;
            ushort __FN_FOREND_VAL__2 = (ushort) ( W_USERITEMS );
            int __FN_FORSTEP_VAL__2 = (int)1;
            // User rows 1 to W_USERITEMS are written the same way, showing the name only.
            for ( UIX  = __FN_FORSTART_VAL__2; (__FN_FORSTEP_VAL__2 > 0)  ? ( (UIX  >= __FN_FORSTART_VAL__2) && (UIX  <= __FN_FOREND_VAL__2) ) : ( (UIX  <= __FN_FORSTART_VAL__2) && (UIX  >= __FN_FOREND_VAL__2) ) ; UIX  += (ushort)__FN_FORSTEP_VAL__2) 
                { 
                __context__.SourceCodeLine = 351;
                USER_SMUX . Value = (ushort) ( UIX ) ; 
                __context__.SourceCodeLine = 352;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 353;
                USER_MUX  .UpdateValue ( DATA . Users [ UIX - 1 ] . Name  ) ; 
                __context__.SourceCodeLine = 354;
                Functions.ProcessLogic ( ) ; 
                __context__.SourceCodeLine = 349;
                }
            
            } 
        
        
        }
        
    /// <summary>
    /// Moves the current device to another position in the list. The move is refused, with a trace,
    /// when no device is selected (DeviceIx 0), the target is 0, or fewer than two devices exist.
    /// Otherwise DATA.DeviceNewIx reorders the list and a full refresh follows, which also resets
    /// the device selection to 0.
    /// </summary>
    object CDEVICESETIX_OnChange_29 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 360;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (Functions.TestForTrue ( Functions.BoolToInt (DEVDATA.DeviceIx == 0 ) ) || Functions.TestForTrue ( Functions.BoolToInt (CDEVICESETIX  .UshortValue == 0 ) ) || Functions.TestForTrue ( Functions.BoolToInt (DATA.DeviceCount < 2 )))) ) ) 
                { 
                __context__.SourceCodeLine = 362;
                Trace ( "eKeyEngine.v2.2.CDeviceSetIx invalid" ) ; 
                __context__.SourceCodeLine = 363;
                return this; 
                } 
            
            __context__.SourceCodeLine = 365;
            DATA . DeviceNewIx ( (ushort)( DEVDATA.DeviceIx ) , (ushort)( CDEVICESETIX  .UshortValue ) ) ; 
                __context__.SourceCodeLine = 366;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// A REFRESHDATA push rebuilds all lists from the engine on demand.
    /// </summary>
    object REFRESHDATA_OnPush_30 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 369;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Selecting a device loads it through SETCURDEVICE, which clamps the index.
    /// </summary>
    object SELECTDEVICE_OnChange_31 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 370;
            SETCURDEVICE (  __context__ , (ushort)( SELECTDEVICE  .UshortValue )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Starts a new device. The selection is cleared to 0 first, then DEVDATA is marked new and
    /// CURDEVNEW is republished. A high CURDEVNEW is what lets DEVICESERIAL_EDIT accept a serial.
    /// </summary>
    object NEWDEVICE_OnPush_32 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 371;
            SETCURDEVICE (  __context__ , (ushort)( 0 )) ; 
                __context__.SourceCodeLine = 371;
            DEVDATA . SetNew ( ) ; 
                __context__.SourceCodeLine = 371;
            CURDEVNEW . Value = (ushort) ( DEVDATA.IsNew ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Save, delete and reset each change device data and then call FNREFRESHDATA. The lists then
    /// match DATA and both selections return to 0.
    /// </summary>
    object SAVEDEVICE_OnPush_33 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 374;
            DEVDATA . Save ( ref DATA ) ; 
                __context__.SourceCodeLine = 375;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object DELETEDEVICE_OnPush_34 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 379;
            DEVDATA . Delete ( ref DATA ) ; 
                __context__.SourceCodeLine = 380;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object RESETDEVICE_OnPush_35 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 384;
            DEVDATA . ResetDevice ( ) ; 
                __context__.SourceCodeLine = 385;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Selecting a user loads it through SETCURUSER, which clamps the index.
    /// </summary>
    object SELECTUSER_OnChange_36 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 387;
            SETCURUSER (  __context__ , (ushort)( SELECTUSER  .UshortValue )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Saves the current user into DATA, passing 1 as the second argument, then refreshes all
    /// lists.
    /// </summary>
    object SAVEUSER_OnPush_37 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 391;
            USERDATA . Save ( ref DATA , (ushort)( 1 ) ) ; 
                __context__.SourceCodeLine = 392;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Deletes the current user and refreshes all lists. The selection returns to user 0.
    /// </summary>
    object DELETEUSER_OnPush_38 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 396;
            USERDATA . Delete ( ref DATA ) ; 
                __context__.SourceCodeLine = 397;
            FNREFRESHDATA (  __context__  ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Stores the device mask of the current user and echoes the stored value to CUDEVICESMASK_FB.
    /// </summary>
    private void SETCUDEVICES (  SplusExecutionContext __context__, UInt16 VAL )
        { 
        
        __context__.SourceCodeLine = 402;
        USERDATA . DeviceMask = (ushort) ( VAL ) ; 
        __context__.SourceCodeLine = 403;
        CUDEVICESMASK_FB . Value = (ushort) ( USERDATA.DeviceMask ) ; 
        
        }
        
    object CUDEVICESSET_OnChange_39 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 405;
            SETCUDEVICES (  __context__ , (ushort)( CUDEVICESSET  .UshortValue )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object CUDEVICESTOG_OnChange_40 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 406;
            // A value n flips bit n-1 of the device mask, and 0 is ignored. Example: mask 6 with
            // toggle 1 becomes 7; with toggle 3 it becomes 2.
            if ( Functions.TestForTrue  ( ( CUDEVICESTOG  .UshortValue)  ) ) 
                {
                __context__.SourceCodeLine = 406;
                SETCUDEVICES (  __context__ , (ushort)( (USERDATA.DeviceMask ^ Functions.RotateLeft( (ushort)(1) , (ushort)((CUDEVICESTOG  .UshortValue - 1))))) ) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// Stores the days flag word of the current user and echoes it to CUDAYS_FB.
    /// </summary>
    private void SETCUDAYS (  SplusExecutionContext __context__, UInt16 VAL )
        { 
        
        __context__.SourceCodeLine = 410;
        USERDATA . DaysFlag = (ushort) ( VAL ) ; 
        __context__.SourceCodeLine = 411;
        CUDAYS_FB . Value = (ushort) ( USERDATA.DaysFlag ) ; 
        
        }
        
    object CUDAYSSET_OnChange_41 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 413;
            SETCUDAYS (  __context__ , (ushort)( CUDAYSSET  .UshortValue )) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    object CUDAYSTOG_OnChange_42 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 414;
            // This uses the same rule as the device mask: value n flips bit n-1 and 0 does
            // nothing. A days flag of 0 with toggle 7 becomes 64.
            if ( Functions.TestForTrue  ( ( CUDAYSTOG  .UshortValue)  ) ) 
                {
                __context__.SourceCodeLine = 414;
                SETCUDAYS (  __context__ , (ushort)( (USERDATA.DaysFlag ^ Functions.RotateLeft( (ushort)(1) , (ushort)((CUDAYSTOG  .UshortValue - 1))))) ) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// The from time is stored straight into USERDATA. CUFROMHHMM_FB is written only when
    /// SETCURUSER loads a user, so the feedback does not follow this input.
    /// </summary>
    object CUFROMHHMM_OnChange_43 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 415;
            USERDATA . FromHHMM = (ushort) ( CUFROMHHMM  .UshortValue ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// The to time is stored the same way; CUTOHHMM_FB is likewise written only by SETCURUSER.
    /// </summary>
    object CUTOHHMM_OnChange_44 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 416;
            USERDATA . ToHHMM = (ushort) ( CUTOHHMM  .UshortValue ) ; 
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
    /// <summary>
    /// One-shot flag set by the first INIT push. FunctionMain clears it, and later pushes return at
    /// once.
    /// </summary>
    ushort HAS_INIT = 0;
    /// <summary>
    /// The user id returned by USERDATA.SetData; 0 means no user is loaded.
    /// </summary>
    uint W_CURUSERID = 0;
    /// <summary>
    /// Twelve display names indexed by slot: 0 is empty, 1 to 10 are fingers and 11 is RFiD.
    /// FunctionMain fills them.
    /// </summary>
    CrestronString[] FRNAMES;
    /// <summary>
    /// Callback for the wait started by INIT, built in LogosSplusInitialize.
    /// </summary>
    Crestron.Logos.SplusObjects.SplusObject.WaitFunction __SPLS_TMPVAR__WAITLABEL_1___Callback;
    /// <summary>
    /// Runs when the INIT wait expires. It removes the wait from the pending list, writes a trace
    /// and does the first full refresh. The lists therefore appear only after ENG.Load has had that
    /// delay.
    /// </summary>
    public void __SPLS_TMPVAR__WAITLABEL_1___CallbackFn( object stateInfo )
{
try
{
	Wait __LocalWait__ = (Wait)stateInfo;
	SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
	__LocalWait__.RemoveFromList();
	
		__context__.SourceCodeLine = 426;
		Trace ( "init refresh" ) ; 
		__context__.SourceCodeLine = 427;
		FNREFRESHDATA (  __context__  ) ; 
		
	
}
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
}

/// <summary>
/// INIT runs once. It sets HAS_INIT, calls ENG.Load with 200, 15 and the DATEFRMT parameter, and
/// schedules the first refresh through a wait of 300. S+ waits count hundredths of a second, so
/// that is about three seconds. Later INIT pushes do nothing; REFRESHDATA reloads after that.
/// </summary>
object INIT_OnPush_45 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __args__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__args__);
            __context__.SourceCodeLine = 420;
            if ( Functions.TestForTrue  ( ( HAS_INIT )  ) ) 
                {
                __context__.SourceCodeLine = 420;
                return this;
                }
            
            __context__.SourceCodeLine = 421;
            HAS_INIT = (ushort) ( 1 ) ; 
            __context__.SourceCodeLine = 422;
            Trace ( "loading data..." ) ; 
            __context__.SourceCodeLine = 423;
            ENG . Load ( (ushort)( 200 ), (ushort)( 15 ), (ushort)( DATEFRMT  .Value ) ) ; 
            __context__.SourceCodeLine = 424;
            CreateWait ( "__SPLS_TMPVAR__WAITLABEL_1__" , 300 , __SPLS_TMPVAR__WAITLABEL_1___Callback ) ;
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__args__); }
        return this;
        
    }
    
/// <summary>
/// Connects the engine's callbacks to this module, so ENG calls FNCONTX, FNTX1, FNLASTSCAN,
/// FNLOGENTRY, FNENROLLCHANGE and FNDEVICESYNCCHANGE. It reads ENG without a check, so
/// LogosSimplSharpInitialize must already have created it.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        __context__.SourceCodeLine = 436;
        ENG . CsConTX = (dorvaRia.Engine.DelegateString)FNCONTX; 
        __context__.SourceCodeLine = 437;
        ENG . CsTX1 = (dorvaRia.Engine.DelegateString)FNTX1; 
        __context__.SourceCodeLine = 438;
        ENG . CsLastScan = (dorvaRia.Engine.DelegateLastScan)FNLASTSCAN; 
        __context__.SourceCodeLine = 439;
        ENG . CsLogEntry = (dorvaRia.Engine.DelegateShort)FNLOGENTRY; 
        __context__.SourceCodeLine = 440;
        ENG . CsEnrollChange = (dorvaRia.Engine.DelegateShort)FNENROLLCHANGE; 
        __context__.SourceCodeLine = 441;
        ENG . CsDeviceSyncChange = (dorvaRia.Engine.DelegateShort)FNDEVICESYNCCHANGE; 
        
        __context__.SourceCodeLine = 461;
        // Clears the INIT guard and fills the slot names. This order fixes slot meaning for the
        // whole module. Slots 1 to 5 run from left little finger to left thumb, and 6 to 10 from
        // right thumb to right little finger, which is why SETFINGERMASK searches outward from 5
        // and 6. Slot 11 is the card slot tested in FNLASTSCAN and FNENROLLCHANGE.
        HAS_INIT = (ushort) ( 0 ) ; 
        __context__.SourceCodeLine = 462;
        FRNAMES [ 0]  .UpdateValue ( ""  ) ; 
        __context__.SourceCodeLine = 463;
        FRNAMES [ 1]  .UpdateValue ( "Left Little"  ) ; 
        __context__.SourceCodeLine = 464;
        FRNAMES [ 2]  .UpdateValue ( "Left Ring"  ) ; 
        __context__.SourceCodeLine = 465;
        FRNAMES [ 3]  .UpdateValue ( "Left Middle"  ) ; 
        __context__.SourceCodeLine = 466;
        FRNAMES [ 4]  .UpdateValue ( "Left Index"  ) ; 
        __context__.SourceCodeLine = 467;
        FRNAMES [ 5]  .UpdateValue ( "Left Thumb"  ) ; 
        __context__.SourceCodeLine = 468;
        FRNAMES [ 6]  .UpdateValue ( "Right Thumb"  ) ; 
        __context__.SourceCodeLine = 469;
        FRNAMES [ 7]  .UpdateValue ( "Right Index"  ) ; 
        __context__.SourceCodeLine = 470;
        FRNAMES [ 8]  .UpdateValue ( "Right Middle"  ) ; 
        __context__.SourceCodeLine = 471;
        FRNAMES [ 9]  .UpdateValue ( "Right Ring"  ) ; 
        __context__.SourceCodeLine = 472;
        FRNAMES [ 10]  .UpdateValue ( "Right Little"  ) ; 
        __context__.SourceCodeLine = 473;
        FRNAMES [ 11]  .UpdateValue ( "RFiD"  ) ; 
        
        
        }
        
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(); }
        return __obj__;
        }
        
    /// <summary>
    /// Creates every signal object, registers each one under its index constant, and attaches the
    /// event handlers. Array signals are 1-based, so element i+1 takes index base+i.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        _SplusNVRAM = new SplusNVRAM( this );
        
        // Each FRNAMES slot holds at most 20 characters.
        FRNAMES  = new CrestronString[ 12 ];
        for( uint i = 0; i < 12; i++ )
            FRNAMES [i] = new CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 20, this );
        
        INIT = new Crestron.Logos.SplusObjects.DigitalInput( INIT__DigitalInput__, this );
        m_DigitalInputList.Add( INIT__DigitalInput__, INIT );
        
        ENCRYPTION_OFF = new Crestron.Logos.SplusObjects.DigitalInput( ENCRYPTION_OFF__DigitalInput__, this );
        m_DigitalInputList.Add( ENCRYPTION_OFF__DigitalInput__, ENCRYPTION_OFF );
        
        DEBUG = new Crestron.Logos.SplusObjects.DigitalInput( DEBUG__DigitalInput__, this );
        m_DigitalInputList.Add( DEBUG__DigitalInput__, DEBUG );
        
        POLL = new Crestron.Logos.SplusObjects.DigitalInput( POLL__DigitalInput__, this );
        m_DigitalInputList.Add( POLL__DigitalInput__, POLL );
        
        REFRESHDATA = new Crestron.Logos.SplusObjects.DigitalInput( REFRESHDATA__DigitalInput__, this );
        m_DigitalInputList.Add( REFRESHDATA__DigitalInput__, REFRESHDATA );
        
        CUALLDAY_SET = new Crestron.Logos.SplusObjects.DigitalInput( CUALLDAY_SET__DigitalInput__, this );
        m_DigitalInputList.Add( CUALLDAY_SET__DigitalInput__, CUALLDAY_SET );
        
        CUALLDAY_RESET = new Crestron.Logos.SplusObjects.DigitalInput( CUALLDAY_RESET__DigitalInput__, this );
        m_DigitalInputList.Add( CUALLDAY_RESET__DigitalInput__, CUALLDAY_RESET );
        
        CUALLDAY_TOG = new Crestron.Logos.SplusObjects.DigitalInput( CUALLDAY_TOG__DigitalInput__, this );
        m_DigitalInputList.Add( CUALLDAY_TOG__DigitalInput__, CUALLDAY_TOG );
        
        SAVEUSER = new Crestron.Logos.SplusObjects.DigitalInput( SAVEUSER__DigitalInput__, this );
        m_DigitalInputList.Add( SAVEUSER__DigitalInput__, SAVEUSER );
        
        DELETEUSER = new Crestron.Logos.SplusObjects.DigitalInput( DELETEUSER__DigitalInput__, this );
        m_DigitalInputList.Add( DELETEUSER__DigitalInput__, DELETEUSER );
        
        REBOOT = new Crestron.Logos.SplusObjects.DigitalInput( REBOOT__DigitalInput__, this );
        m_DigitalInputList.Add( REBOOT__DigitalInput__, REBOOT );
        
        SAVEDEVICE = new Crestron.Logos.SplusObjects.DigitalInput( SAVEDEVICE__DigitalInput__, this );
        m_DigitalInputList.Add( SAVEDEVICE__DigitalInput__, SAVEDEVICE );
        
        DELETEDEVICE = new Crestron.Logos.SplusObjects.DigitalInput( DELETEDEVICE__DigitalInput__, this );
        m_DigitalInputList.Add( DELETEDEVICE__DigitalInput__, DELETEDEVICE );
        
        NEWDEVICE = new Crestron.Logos.SplusObjects.DigitalInput( NEWDEVICE__DigitalInput__, this );
        m_DigitalInputList.Add( NEWDEVICE__DigitalInput__, NEWDEVICE );
        
        TRIPLEENROLLOFF = new Crestron.Logos.SplusObjects.DigitalInput( TRIPLEENROLLOFF__DigitalInput__, this );
        m_DigitalInputList.Add( TRIPLEENROLLOFF__DigitalInput__, TRIPLEENROLLOFF );
        
        ENROLLFINGER = new Crestron.Logos.SplusObjects.DigitalInput( ENROLLFINGER__DigitalInput__, this );
        m_DigitalInputList.Add( ENROLLFINGER__DigitalInput__, ENROLLFINGER );
        
        RESETDEVICE = new Crestron.Logos.SplusObjects.DigitalInput( RESETDEVICE__DigitalInput__, this );
        m_DigitalInputList.Add( RESETDEVICE__DigitalInput__, RESETDEVICE );
        
        SAVEFINGER = new Crestron.Logos.SplusObjects.DigitalInput( SAVEFINGER__DigitalInput__, this );
        m_DigitalInputList.Add( SAVEFINGER__DigitalInput__, SAVEFINGER );
        
        DELETEFINGER = new Crestron.Logos.SplusObjects.DigitalInput( DELETEFINGER__DigitalInput__, this );
        m_DigitalInputList.Add( DELETEFINGER__DigitalInput__, DELETEFINGER );
        
        LOGFIRST = new Crestron.Logos.SplusObjects.DigitalInput( LOGFIRST__DigitalInput__, this );
        m_DigitalInputList.Add( LOGFIRST__DigitalInput__, LOGFIRST );
        
        LOGPREV = new Crestron.Logos.SplusObjects.DigitalInput( LOGPREV__DigitalInput__, this );
        m_DigitalInputList.Add( LOGPREV__DigitalInput__, LOGPREV );
        
        LOGNEXT = new Crestron.Logos.SplusObjects.DigitalInput( LOGNEXT__DigitalInput__, this );
        m_DigitalInputList.Add( LOGNEXT__DigitalInput__, LOGNEXT );
        
        LOGLAST = new Crestron.Logos.SplusObjects.DigitalInput( LOGLAST__DigitalInput__, this );
        m_DigitalInputList.Add( LOGLAST__DigitalInput__, LOGLAST );
        
        CANCELALL = new Crestron.Logos.SplusObjects.DigitalInput( CANCELALL__DigitalInput__, this );
        m_DigitalInputList.Add( CANCELALL__DigitalInput__, CANCELALL );
        
        // The ten relay inputs take indices 24 to 33. Each element is created with its own index
        // and the array's base index 24.
        DEVICERELAY_FB = new InOutArray<DigitalInput>( 10, this );
        for( uint i = 0; i < 10; i++ )
        {
            DEVICERELAY_FB[i+1] = new Crestron.Logos.SplusObjects.DigitalInput( DEVICERELAY_FB__DigitalInput__ + i, DEVICERELAY_FB__DigitalInput__, this );
            m_DigitalInputList.Add( DEVICERELAY_FB__DigitalInput__ + i, DEVICERELAY_FB[i+1] );
        }
        
        CURDEVNEW = new Crestron.Logos.SplusObjects.DigitalOutput( CURDEVNEW__DigitalOutput__, this );
        m_DigitalOutputList.Add( CURDEVNEW__DigitalOutput__, CURDEVNEW );
        
        CURDEVOK = new Crestron.Logos.SplusObjects.DigitalOutput( CURDEVOK__DigitalOutput__, this );
        m_DigitalOutputList.Add( CURDEVOK__DigitalOutput__, CURDEVOK );
        
        CURDEVLICNOK = new Crestron.Logos.SplusObjects.DigitalOutput( CURDEVLICNOK__DigitalOutput__, this );
        m_DigitalOutputList.Add( CURDEVLICNOK__DigitalOutput__, CURDEVLICNOK );
        
        CURUSROK = new Crestron.Logos.SplusObjects.DigitalOutput( CURUSROK__DigitalOutput__, this );
        m_DigitalOutputList.Add( CURUSROK__DigitalOutput__, CURUSROK );
        
        CUALLDAY_FB = new Crestron.Logos.SplusObjects.DigitalOutput( CUALLDAY_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( CUALLDAY_FB__DigitalOutput__, CUALLDAY_FB );
        
        CURUSRFINGEROK = new Crestron.Logos.SplusObjects.DigitalOutput( CURUSRFINGEROK__DigitalOutput__, this );
        m_DigitalOutputList.Add( CURUSRFINGEROK__DigitalOutput__, CURUSRFINGEROK );
        
        SCANISSUCCESS_FB = new Crestron.Logos.SplusObjects.DigitalOutput( SCANISSUCCESS_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( SCANISSUCCESS_FB__DigitalOutput__, SCANISSUCCESS_FB );
        
        SCANISCARD_FB = new Crestron.Logos.SplusObjects.DigitalOutput( SCANISCARD_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( SCANISCARD_FB__DigitalOutput__, SCANISCARD_FB );
        
        LOGHASPREV_FB = new Crestron.Logos.SplusObjects.DigitalOutput( LOGHASPREV_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( LOGHASPREV_FB__DigitalOutput__, LOGHASPREV_FB );
        
        LOGHASNEXT_FB = new Crestron.Logos.SplusObjects.DigitalOutput( LOGHASNEXT_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( LOGHASNEXT_FB__DigitalOutput__, LOGHASNEXT_FB );
        
        FINGERENROLLING_FB = new Crestron.Logos.SplusObjects.DigitalOutput( FINGERENROLLING_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( FINGERENROLLING_FB__DigitalOutput__, FINGERENROLLING_FB );
        
        CARDENROLLING_FB = new Crestron.Logos.SplusObjects.DigitalOutput( CARDENROLLING_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( CARDENROLLING_FB__DigitalOutput__, CARDENROLLING_FB );
        
        SYNC_FB = new Crestron.Logos.SplusObjects.DigitalOutput( SYNC_FB__DigitalOutput__, this );
        m_DigitalOutputList.Add( SYNC_FB__DigitalOutput__, SYNC_FB );
        
        SCANDEVICE = new Crestron.Logos.SplusObjects.AnalogInput( SCANDEVICE__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SCANDEVICE__AnalogSerialInput__, SCANDEVICE );
        
        SELECTDEVICE = new Crestron.Logos.SplusObjects.AnalogInput( SELECTDEVICE__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SELECTDEVICE__AnalogSerialInput__, SELECTDEVICE );
        
        SELECTUSER = new Crestron.Logos.SplusObjects.AnalogInput( SELECTUSER__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SELECTUSER__AnalogSerialInput__, SELECTUSER );
        
        CUDEVICESSET = new Crestron.Logos.SplusObjects.AnalogInput( CUDEVICESSET__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CUDEVICESSET__AnalogSerialInput__, CUDEVICESSET );
        
        CUDEVICESTOG = new Crestron.Logos.SplusObjects.AnalogInput( CUDEVICESTOG__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CUDEVICESTOG__AnalogSerialInput__, CUDEVICESTOG );
        
        CUDAYSSET = new Crestron.Logos.SplusObjects.AnalogInput( CUDAYSSET__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CUDAYSSET__AnalogSerialInput__, CUDAYSSET );
        
        CUDAYSTOG = new Crestron.Logos.SplusObjects.AnalogInput( CUDAYSTOG__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CUDAYSTOG__AnalogSerialInput__, CUDAYSTOG );
        
        CUFROMHHMM = new Crestron.Logos.SplusObjects.AnalogInput( CUFROMHHMM__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CUFROMHHMM__AnalogSerialInput__, CUFROMHHMM );
        
        CUTOHHMM = new Crestron.Logos.SplusObjects.AnalogInput( CUTOHHMM__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CUTOHHMM__AnalogSerialInput__, CUTOHHMM );
        
        SELECTENROLLFINGER = new Crestron.Logos.SplusObjects.AnalogInput( SELECTENROLLFINGER__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SELECTENROLLFINGER__AnalogSerialInput__, SELECTENROLLFINGER );
        
        FUNCTIONUNIQUE_MASK = new Crestron.Logos.SplusObjects.AnalogInput( FUNCTIONUNIQUE_MASK__AnalogSerialInput__, this );
        m_AnalogInputList.Add( FUNCTIONUNIQUE_MASK__AnalogSerialInput__, FUNCTIONUNIQUE_MASK );
        
        FUNCTIONS_TOG = new Crestron.Logos.SplusObjects.AnalogInput( FUNCTIONS_TOG__AnalogSerialInput__, this );
        m_AnalogInputList.Add( FUNCTIONS_TOG__AnalogSerialInput__, FUNCTIONS_TOG );
        
        FUNCTIONS_SET = new Crestron.Logos.SplusObjects.AnalogInput( FUNCTIONS_SET__AnalogSerialInput__, this );
        m_AnalogInputList.Add( FUNCTIONS_SET__AnalogSerialInput__, FUNCTIONS_SET );
        
        SELECTFINGER = new Crestron.Logos.SplusObjects.AnalogInput( SELECTFINGER__AnalogSerialInput__, this );
        m_AnalogInputList.Add( SELECTFINGER__AnalogSerialInput__, SELECTFINGER );
        
        CDEVICESETIX = new Crestron.Logos.SplusObjects.AnalogInput( CDEVICESETIX__AnalogSerialInput__, this );
        m_AnalogInputList.Add( CDEVICESETIX__AnalogSerialInput__, CDEVICESETIX );
        
        DEVICESCAN_FB = new Crestron.Logos.SplusObjects.AnalogOutput( DEVICESCAN_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( DEVICESCAN_FB__AnalogSerialOutput__, DEVICESCAN_FB );
        
        DEVICEITEMS = new Crestron.Logos.SplusObjects.AnalogOutput( DEVICEITEMS__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( DEVICEITEMS__AnalogSerialOutput__, DEVICEITEMS );
        
        FINGERITEMS = new Crestron.Logos.SplusObjects.AnalogOutput( FINGERITEMS__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( FINGERITEMS__AnalogSerialOutput__, FINGERITEMS );
        
        USERITEMS = new Crestron.Logos.SplusObjects.AnalogOutput( USERITEMS__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( USERITEMS__AnalogSerialOutput__, USERITEMS );
        
        CURUSER_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CURUSER_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CURUSER_FB__AnalogSerialOutput__, CURUSER_FB );
        
        CUDEVICESMASK_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CUDEVICESMASK_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CUDEVICESMASK_FB__AnalogSerialOutput__, CUDEVICESMASK_FB );
        
        CUFINGERSMASKR_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CUFINGERSMASKR_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CUFINGERSMASKR_FB__AnalogSerialOutput__, CUFINGERSMASKR_FB );
        
        CUFINGERSELECT_INIT = new Crestron.Logos.SplusObjects.AnalogOutput( CUFINGERSELECT_INIT__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CUFINGERSELECT_INIT__AnalogSerialOutput__, CUFINGERSELECT_INIT );
        
        CUDAYS_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CUDAYS_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CUDAYS_FB__AnalogSerialOutput__, CUDAYS_FB );
        
        CUFROMHHMM_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CUFROMHHMM_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CUFROMHHMM_FB__AnalogSerialOutput__, CUFROMHHMM_FB );
        
        CUTOHHMM_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CUTOHHMM_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CUTOHHMM_FB__AnalogSerialOutput__, CUTOHHMM_FB );
        
        CURDEVICE_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CURDEVICE_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CURDEVICE_FB__AnalogSerialOutput__, CURDEVICE_FB );
        
        LICOK_MASK = new Crestron.Logos.SplusObjects.AnalogOutput( LICOK_MASK__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( LICOK_MASK__AnalogSerialOutput__, LICOK_MASK );
        
        FUNCTIONS_SET_FB = new Crestron.Logos.SplusObjects.AnalogOutput( FUNCTIONS_SET_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( FUNCTIONS_SET_FB__AnalogSerialOutput__, FUNCTIONS_SET_FB );
        
        CURFINGER_FB = new Crestron.Logos.SplusObjects.AnalogOutput( CURFINGER_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( CURFINGER_FB__AnalogSerialOutput__, CURFINGER_FB );
        
        DEVICE_SMUX = new Crestron.Logos.SplusObjects.AnalogOutput( DEVICE_SMUX__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( DEVICE_SMUX__AnalogSerialOutput__, DEVICE_SMUX );
        
        USER_SMUX = new Crestron.Logos.SplusObjects.AnalogOutput( USER_SMUX__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( USER_SMUX__AnalogSerialOutput__, USER_SMUX );
        
        FINGER_SMUX = new Crestron.Logos.SplusObjects.AnalogOutput( FINGER_SMUX__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( FINGER_SMUX__AnalogSerialOutput__, FINGER_SMUX );
        
        LOG_SMUX = new Crestron.Logos.SplusObjects.AnalogOutput( LOG_SMUX__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( LOG_SMUX__AnalogSerialOutput__, LOG_SMUX );
        
        // The ten scan-mask outputs take analog output indices 33 to 42.
        DEVICESCANMASK = new InOutArray<AnalogOutput>( 10, this );
        for( uint i = 0; i < 10; i++ )
        {
            DEVICESCANMASK[i+1] = new Crestron.Logos.SplusObjects.AnalogOutput( DEVICESCANMASK__AnalogSerialOutput__ + i, this );
            m_AnalogOutputList.Add( DEVICESCANMASK__AnalogSerialOutput__ + i, DEVICESCANMASK[i+1] );
        }
        
        // String input sizes are RX$ 1024, names 20, serial 14, license 16 and CMD$ 255
        // characters. The serial and license sizes equal the length limits checked in their edit
        // handlers.
        RX__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( RX__DOLLAR____AnalogSerialInput__, 1024, this );
        m_StringInputList.Add( RX__DOLLAR____AnalogSerialInput__, RX__DOLLAR__ );
        
        USERNAME_EDIT = new Crestron.Logos.SplusObjects.StringInput( USERNAME_EDIT__AnalogSerialInput__, 20, this );
        m_StringInputList.Add( USERNAME_EDIT__AnalogSerialInput__, USERNAME_EDIT );
        
        DEVICENAME_EDIT = new Crestron.Logos.SplusObjects.StringInput( DEVICENAME_EDIT__AnalogSerialInput__, 20, this );
        m_StringInputList.Add( DEVICENAME_EDIT__AnalogSerialInput__, DEVICENAME_EDIT );
        
        DEVICESERIAL_EDIT = new Crestron.Logos.SplusObjects.StringInput( DEVICESERIAL_EDIT__AnalogSerialInput__, 14, this );
        m_StringInputList.Add( DEVICESERIAL_EDIT__AnalogSerialInput__, DEVICESERIAL_EDIT );
        
        DEVICELICENSE_EDIT = new Crestron.Logos.SplusObjects.StringInput( DEVICELICENSE_EDIT__AnalogSerialInput__, 16, this );
        m_StringInputList.Add( DEVICELICENSE_EDIT__AnalogSerialInput__, DEVICELICENSE_EDIT );
        
        CMD__DOLLAR__ = new Crestron.Logos.SplusObjects.StringInput( CMD__DOLLAR____AnalogSerialInput__, 255, this );
        m_StringInputList.Add( CMD__DOLLAR____AnalogSerialInput__, CMD__DOLLAR__ );
        
        TX__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( TX__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( TX__DOLLAR____AnalogSerialOutput__, TX__DOLLAR__ );
        
        LASTSCAN__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( LASTSCAN__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( LASTSCAN__DOLLAR____AnalogSerialOutput__, LASTSCAN__DOLLAR__ );
        
        USERNAME_FB = new Crestron.Logos.SplusObjects.StringOutput( USERNAME_FB__AnalogSerialOutput__, this );
        m_StringOutputList.Add( USERNAME_FB__AnalogSerialOutput__, USERNAME_FB );
        
        FINGERNAME_FB = new Crestron.Logos.SplusObjects.StringOutput( FINGERNAME_FB__AnalogSerialOutput__, this );
        m_StringOutputList.Add( FINGERNAME_FB__AnalogSerialOutput__, FINGERNAME_FB );
        
        DEVICENAME_FB = new Crestron.Logos.SplusObjects.StringOutput( DEVICENAME_FB__AnalogSerialOutput__, this );
        m_StringOutputList.Add( DEVICENAME_FB__AnalogSerialOutput__, DEVICENAME_FB );
        
        DEVICESERIAL_FB = new Crestron.Logos.SplusObjects.StringOutput( DEVICESERIAL_FB__AnalogSerialOutput__, this );
        m_StringOutputList.Add( DEVICESERIAL_FB__AnalogSerialOutput__, DEVICESERIAL_FB );
        
        DEVICELICENSE_FB = new Crestron.Logos.SplusObjects.StringOutput( DEVICELICENSE_FB__AnalogSerialOutput__, this );
        m_StringOutputList.Add( DEVICELICENSE_FB__AnalogSerialOutput__, DEVICELICENSE_FB );
        
        DEVICESCAN_FB__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( DEVICESCAN_FB__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( DEVICESCAN_FB__DOLLAR____AnalogSerialOutput__, DEVICESCAN_FB__DOLLAR__ );
        
        DEVICENAME_MUX = new Crestron.Logos.SplusObjects.StringOutput( DEVICENAME_MUX__AnalogSerialOutput__, this );
        m_StringOutputList.Add( DEVICENAME_MUX__AnalogSerialOutput__, DEVICENAME_MUX );
        
        DEVICESER_MUX = new Crestron.Logos.SplusObjects.StringOutput( DEVICESER_MUX__AnalogSerialOutput__, this );
        m_StringOutputList.Add( DEVICESER_MUX__AnalogSerialOutput__, DEVICESER_MUX );
        
        USER_MUX = new Crestron.Logos.SplusObjects.StringOutput( USER_MUX__AnalogSerialOutput__, this );
        m_StringOutputList.Add( USER_MUX__AnalogSerialOutput__, USER_MUX );
        
        FINGER_MUX = new Crestron.Logos.SplusObjects.StringOutput( FINGER_MUX__AnalogSerialOutput__, this );
        m_StringOutputList.Add( FINGER_MUX__AnalogSerialOutput__, FINGER_MUX );
        
        LOG_MUX = new Crestron.Logos.SplusObjects.StringOutput( LOG_MUX__AnalogSerialOutput__, this );
        m_StringOutputList.Add( LOG_MUX__AnalogSerialOutput__, LOG_MUX );
        
        CON__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( CON__DOLLAR____AnalogSerialOutput__, this );
        m_StringOutputList.Add( CON__DOLLAR____AnalogSerialOutput__, CON__DOLLAR__ );
        
        PROGRAMID = new Crestron.Logos.SplusObjects.UShortParameter( PROGRAMID__Parameter__, this );
        m_ParameterList.Add( PROGRAMID__Parameter__, PROGRAMID );
        
        DATEFRMT = new Crestron.Logos.SplusObjects.UShortParameter( DATEFRMT__Parameter__, this );
        m_ParameterList.Add( DATEFRMT__Parameter__, DATEFRMT );
        
        __SPLS_TMPVAR__WAITLABEL_1___Callback = new Crestron.Logos.SplusObjects.SplusObject.WaitFunction( __SPLS_TMPVAR__WAITLABEL_1___CallbackFn );
        
        // OnDigitalPush fires on the rising edge only and OnDigitalChange on both edges.
        // OnAnalogChange and OnSerialChange fire on each new value.
        CMD__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( CMD__DOLLAR___OnChange_0, false ) );
        REBOOT.OnDigitalPush.Add( new InputChangeHandlerWrapper( REBOOT_OnPush_1, false ) );
        CANCELALL.OnDigitalPush.Add( new InputChangeHandlerWrapper( CANCELALL_OnPush_2, false ) );
        LOGFIRST.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOGFIRST_OnPush_3, false ) );
        LOGPREV.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOGPREV_OnPush_4, false ) );
        LOGNEXT.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOGNEXT_OnPush_5, false ) );
        LOGLAST.OnDigitalPush.Add( new InputChangeHandlerWrapper( LOGLAST_OnPush_6, false ) );
        
        // All ten relay elements share one handler, which tells them apart through
        // GetLastModifiedArrayIndex.
        for( uint i = 0; i < 10; i++ )
            DEVICERELAY_FB[i+1].OnDigitalChange.Add( new InputChangeHandlerWrapper( DEVICERELAY_FB_OnChange_7, false ) );
            
        FUNCTIONUNIQUE_MASK.OnAnalogChange.Add( new InputChangeHandlerWrapper( FUNCTIONUNIQUE_MASK_OnChange_8, false ) );
        SELECTFINGER.OnAnalogChange.Add( new InputChangeHandlerWrapper( SELECTFINGER_OnChange_9, false ) );
        SAVEFINGER.OnDigitalPush.Add( new InputChangeHandlerWrapper( SAVEFINGER_OnPush_10, false ) );
        FUNCTIONS_TOG.OnAnalogChange.Add( new InputChangeHandlerWrapper( FUNCTIONS_TOG_OnChange_11, false ) );
        FUNCTIONS_SET.OnAnalogChange.Add( new InputChangeHandlerWrapper( FUNCTIONS_SET_OnChange_12, false ) );
        ENCRYPTION_OFF.OnDigitalChange.Add( new InputChangeHandlerWrapper( ENCRYPTION_OFF_OnChange_13, false ) );
        DEBUG.OnDigitalChange.Add( new InputChangeHandlerWrapper( DEBUG_OnChange_14, false ) );
        RX__DOLLAR__.OnSerialChange.Add( new InputChangeHandlerWrapper( RX__DOLLAR___OnChange_15, false ) );
        POLL.OnDigitalChange.Add( new InputChangeHandlerWrapper( POLL_OnChange_16, false ) );
        SCANDEVICE.OnAnalogChange.Add( new InputChangeHandlerWrapper( SCANDEVICE_OnChange_17, false ) );
        SELECTENROLLFINGER.OnAnalogChange.Add( new InputChangeHandlerWrapper( SELECTENROLLFINGER_OnChange_18, false ) );
        TRIPLEENROLLOFF.OnDigitalChange.Add( new InputChangeHandlerWrapper( TRIPLEENROLLOFF_OnChange_19, false ) );
        ENROLLFINGER.OnDigitalPush.Add( new InputChangeHandlerWrapper( ENROLLFINGER_OnPush_20, false ) );
        CUALLDAY_SET.OnDigitalPush.Add( new InputChangeHandlerWrapper( CUALLDAY_SET_OnPush_21, false ) );
        CUALLDAY_RESET.OnDigitalPush.Add( new InputChangeHandlerWrapper( CUALLDAY_RESET_OnPush_22, false ) );
        CUALLDAY_TOG.OnDigitalPush.Add( new InputChangeHandlerWrapper( CUALLDAY_TOG_OnPush_23, false ) );
        DEVICENAME_EDIT.OnSerialChange.Add( new InputChangeHandlerWrapper( DEVICENAME_EDIT_OnChange_24, false ) );
        DEVICESERIAL_EDIT.OnSerialChange.Add( new InputChangeHandlerWrapper( DEVICESERIAL_EDIT_OnChange_25, false ) );
        DEVICELICENSE_EDIT.OnSerialChange.Add( new InputChangeHandlerWrapper( DEVICELICENSE_EDIT_OnChange_26, false ) );
        USERNAME_EDIT.OnSerialChange.Add( new InputChangeHandlerWrapper( USERNAME_EDIT_OnChange_27, false ) );
        DELETEFINGER.OnDigitalPush.Add( new InputChangeHandlerWrapper( DELETEFINGER_OnPush_28, false ) );
        CDEVICESETIX.OnAnalogChange.Add( new InputChangeHandlerWrapper( CDEVICESETIX_OnChange_29, false ) );
        REFRESHDATA.OnDigitalPush.Add( new InputChangeHandlerWrapper( REFRESHDATA_OnPush_30, false ) );
        SELECTDEVICE.OnAnalogChange.Add( new InputChangeHandlerWrapper( SELECTDEVICE_OnChange_31, false ) );
        NEWDEVICE.OnDigitalPush.Add( new InputChangeHandlerWrapper( NEWDEVICE_OnPush_32, false ) );
        SAVEDEVICE.OnDigitalPush.Add( new InputChangeHandlerWrapper( SAVEDEVICE_OnPush_33, false ) );
        DELETEDEVICE.OnDigitalPush.Add( new InputChangeHandlerWrapper( DELETEDEVICE_OnPush_34, false ) );
        RESETDEVICE.OnDigitalPush.Add( new InputChangeHandlerWrapper( RESETDEVICE_OnPush_35, false ) );
        SELECTUSER.OnAnalogChange.Add( new InputChangeHandlerWrapper( SELECTUSER_OnChange_36, false ) );
        SAVEUSER.OnDigitalPush.Add( new InputChangeHandlerWrapper( SAVEUSER_OnPush_37, false ) );
        DELETEUSER.OnDigitalPush.Add( new InputChangeHandlerWrapper( DELETEUSER_OnPush_38, false ) );
        CUDEVICESSET.OnAnalogChange.Add( new InputChangeHandlerWrapper( CUDEVICESSET_OnChange_39, false ) );
        CUDEVICESTOG.OnAnalogChange.Add( new InputChangeHandlerWrapper( CUDEVICESTOG_OnChange_40, false ) );
        CUDAYSSET.OnAnalogChange.Add( new InputChangeHandlerWrapper( CUDAYSSET_OnChange_41, false ) );
        CUDAYSTOG.OnAnalogChange.Add( new InputChangeHandlerWrapper( CUDAYSTOG_OnChange_42, false ) );
        CUFROMHHMM.OnAnalogChange.Add( new InputChangeHandlerWrapper( CUFROMHHMM_OnChange_43, false ) );
        CUTOHHMM.OnAnalogChange.Add( new InputChangeHandlerWrapper( CUTOHHMM_OnChange_44, false ) );
        INIT.OnDigitalPush.Add( new InputChangeHandlerWrapper( INIT_OnPush_45, false ) );
        
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
    }
    
    /// <summary>
    /// Creates the engine and the three data holders. FunctionMain and every handler use ENG, DATA,
    /// USERDATA and DEVDATA.
    /// </summary>
    public override void LogosSimplSharpInitialize()
    {
        ENG = new dorvaRia.Engine();
        DATA = new dorvaRia.CsData();
        USERDATA = new dorvaRia.CsUserData();
        DEVDATA = new dorvaRia.CsDeviceData();
        
        
    }
    
    /// <summary>
    /// Passes the instance name, reference id and encoding to the base class. All setup happens in
    /// the two initialize methods and FunctionMain.
    /// </summary>
    public UserModuleClass_EKEYENGINE_V2_4_1 ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
    /// <summary>
    /// ENG is the engine. DATA holds the loaded device and user lists. USERDATA and DEVDATA hold
    /// the single user and device loaded from DATA for editing.
    /// </summary>
    dorvaRia.Engine  ENG ;
    dorvaRia.CsData  DATA ;
    dorvaRia.CsUserData  USERDATA ;
    dorvaRia.CsDeviceData  DEVDATA ;
    /// <summary>
    /// Index of the loaded user, 1-based, or 0 for none. DELETEFINGER reloads this index.
    /// </summary>
    ushort W_CURUSERIX = 0;
    /// <summary>
    /// List sizes shown on the panel, capped by FNREFRESHDATA at 100 users and 10 devices. They
    /// also bound the selection clamps in SETCURUSER and SETCURDEVICE.
    /// </summary>
    ushort W_USERITEMS = 0;
    ushort W_DEVICEITEMS = 0;
    /// <summary>
    /// Enroll slot from SELECTENROLLFINGER: 0 is none, 1 to 10 are fingers and 11 is the card slot.
    /// </summary>
    ushort W_CURFINGER = 0;
    
    /// <summary>
    /// Signal index constants. Digital inputs, analog and serial inputs, digital outputs, and
    /// analog and serial outputs each have their own numbering starting at 0. DEVICERELAY_FB and
    /// DEVICESCANMASK each start a run of ten.
    /// </summary>
    const uint INIT__DigitalInput__ = 0;
    const uint ENCRYPTION_OFF__DigitalInput__ = 1;
    const uint DEBUG__DigitalInput__ = 2;
    const uint POLL__DigitalInput__ = 3;
    const uint REFRESHDATA__DigitalInput__ = 4;
    const uint CUALLDAY_SET__DigitalInput__ = 5;
    const uint CUALLDAY_RESET__DigitalInput__ = 6;
    const uint CUALLDAY_TOG__DigitalInput__ = 7;
    const uint SAVEUSER__DigitalInput__ = 8;
    const uint DELETEUSER__DigitalInput__ = 9;
    const uint REBOOT__DigitalInput__ = 10;
    const uint SAVEDEVICE__DigitalInput__ = 11;
    const uint DELETEDEVICE__DigitalInput__ = 12;
    const uint NEWDEVICE__DigitalInput__ = 13;
    const uint TRIPLEENROLLOFF__DigitalInput__ = 14;
    const uint ENROLLFINGER__DigitalInput__ = 15;
    const uint RESETDEVICE__DigitalInput__ = 16;
    const uint SAVEFINGER__DigitalInput__ = 17;
    const uint DELETEFINGER__DigitalInput__ = 18;
    const uint LOGFIRST__DigitalInput__ = 19;
    const uint LOGPREV__DigitalInput__ = 20;
    const uint LOGNEXT__DigitalInput__ = 21;
    const uint LOGLAST__DigitalInput__ = 22;
    const uint CANCELALL__DigitalInput__ = 23;
    const uint DEVICERELAY_FB__DigitalInput__ = 24;
    const uint SCANDEVICE__AnalogSerialInput__ = 0;
    const uint SELECTDEVICE__AnalogSerialInput__ = 1;
    const uint SELECTUSER__AnalogSerialInput__ = 2;
    const uint CUDEVICESSET__AnalogSerialInput__ = 3;
    const uint CUDEVICESTOG__AnalogSerialInput__ = 4;
    const uint CUDAYSSET__AnalogSerialInput__ = 5;
    const uint CUDAYSTOG__AnalogSerialInput__ = 6;
    const uint CUFROMHHMM__AnalogSerialInput__ = 7;
    const uint CUTOHHMM__AnalogSerialInput__ = 8;
    const uint SELECTENROLLFINGER__AnalogSerialInput__ = 9;
    const uint FUNCTIONUNIQUE_MASK__AnalogSerialInput__ = 10;
    const uint FUNCTIONS_TOG__AnalogSerialInput__ = 11;
    const uint FUNCTIONS_SET__AnalogSerialInput__ = 12;
    const uint SELECTFINGER__AnalogSerialInput__ = 13;
    const uint CDEVICESETIX__AnalogSerialInput__ = 14;
    const uint RX__DOLLAR____AnalogSerialInput__ = 15;
    const uint USERNAME_EDIT__AnalogSerialInput__ = 16;
    const uint DEVICENAME_EDIT__AnalogSerialInput__ = 17;
    const uint DEVICESERIAL_EDIT__AnalogSerialInput__ = 18;
    const uint DEVICELICENSE_EDIT__AnalogSerialInput__ = 19;
    const uint CMD__DOLLAR____AnalogSerialInput__ = 20;
    const uint CURDEVNEW__DigitalOutput__ = 0;
    const uint CURDEVOK__DigitalOutput__ = 1;
    const uint CURDEVLICNOK__DigitalOutput__ = 2;
    const uint CURUSROK__DigitalOutput__ = 3;
    const uint CUALLDAY_FB__DigitalOutput__ = 4;
    const uint CURUSRFINGEROK__DigitalOutput__ = 5;
    const uint SCANISSUCCESS_FB__DigitalOutput__ = 6;
    const uint SCANISCARD_FB__DigitalOutput__ = 7;
    const uint LOGHASPREV_FB__DigitalOutput__ = 8;
    const uint LOGHASNEXT_FB__DigitalOutput__ = 9;
    const uint FINGERENROLLING_FB__DigitalOutput__ = 10;
    const uint CARDENROLLING_FB__DigitalOutput__ = 11;
    const uint SYNC_FB__DigitalOutput__ = 12;
    const uint DEVICESCAN_FB__AnalogSerialOutput__ = 0;
    const uint DEVICEITEMS__AnalogSerialOutput__ = 1;
    const uint FINGERITEMS__AnalogSerialOutput__ = 2;
    const uint USERITEMS__AnalogSerialOutput__ = 3;
    const uint CURUSER_FB__AnalogSerialOutput__ = 4;
    const uint CUDEVICESMASK_FB__AnalogSerialOutput__ = 5;
    const uint CUFINGERSMASKR_FB__AnalogSerialOutput__ = 6;
    const uint CUFINGERSELECT_INIT__AnalogSerialOutput__ = 7;
    const uint CUDAYS_FB__AnalogSerialOutput__ = 8;
    const uint CUFROMHHMM_FB__AnalogSerialOutput__ = 9;
    const uint CUTOHHMM_FB__AnalogSerialOutput__ = 10;
    const uint CURDEVICE_FB__AnalogSerialOutput__ = 11;
    const uint LICOK_MASK__AnalogSerialOutput__ = 12;
    const uint FUNCTIONS_SET_FB__AnalogSerialOutput__ = 13;
    const uint CURFINGER_FB__AnalogSerialOutput__ = 14;
    const uint DEVICE_SMUX__AnalogSerialOutput__ = 15;
    const uint USER_SMUX__AnalogSerialOutput__ = 16;
    const uint FINGER_SMUX__AnalogSerialOutput__ = 17;
    const uint LOG_SMUX__AnalogSerialOutput__ = 18;
    const uint TX__DOLLAR____AnalogSerialOutput__ = 19;
    const uint LASTSCAN__DOLLAR____AnalogSerialOutput__ = 20;
    const uint USERNAME_FB__AnalogSerialOutput__ = 21;
    const uint FINGERNAME_FB__AnalogSerialOutput__ = 22;
    const uint DEVICENAME_FB__AnalogSerialOutput__ = 23;
    const uint DEVICESERIAL_FB__AnalogSerialOutput__ = 24;
    const uint DEVICELICENSE_FB__AnalogSerialOutput__ = 25;
    const uint DEVICESCAN_FB__DOLLAR____AnalogSerialOutput__ = 26;
    const uint DEVICENAME_MUX__AnalogSerialOutput__ = 27;
    const uint DEVICESER_MUX__AnalogSerialOutput__ = 28;
    const uint USER_MUX__AnalogSerialOutput__ = 29;
    const uint FINGER_MUX__AnalogSerialOutput__ = 30;
    const uint LOG_MUX__AnalogSerialOutput__ = 31;
    const uint CON__DOLLAR____AnalogSerialOutput__ = 32;
    const uint DEVICESCANMASK__AnalogSerialOutput__ = 33;
    /// <summary>
    /// Parameters have their own numbering; here they are 10 and 11.
    /// </summary>
    const uint PROGRAMID__Parameter__ = 10;
    const uint DATEFRMT__Parameter__ = 11;
    
    /// <summary>
    /// Nonvolatile structure with no fields, so nothing is kept through it.
    /// </summary>
    [SplusStructAttribute(-1, true, false)]
    public class SplusNVRAM : SplusStructureBase
    {
    
        public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
        
        
    }
    
    SplusNVRAM _SplusNVRAM = null;
    
    /// <summary>
    /// Returns 1 for null and 0 otherwise, an integer truth value as S+ code expects.
    /// </summary>
    public int IsNull( object obj )
    { return (obj == null) ? 1 : 0; }
    
    /// <summary>
    /// Wraps CEvent so that Reset, Set and Wait return 1 or 0 instead of bool.
    /// </summary>
    public class __CEvent__ : CEvent
    {
        public __CEvent__() : base() {}
        public new void Close() { base.Close(); }
        public new int Reset() { return base.Reset() ? 1 : 0; }
        public new int Set() { return base.Set() ? 1 : 0; }
        public new int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
    }
    /// <summary>
    /// Wraps CMutex so that WaitForMutex returns 1 or 0 instead of bool.
    /// </summary>
    public class __CMutex__ : CMutex
    {
        public __CMutex__() : base() {}
        public new void Close() { base.Close(); }
        public new void ReleaseMutex() { base.ReleaseMutex(); }
        public new int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
     }
    
}

}
