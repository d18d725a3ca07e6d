/*
 * Converts between 1-based hour and minute spinner indices and a combined HHMM time value. A
 * change on HH or MM sets the working hour W_HH and minute W_MM, with minutes stepping by the
 * MMminutes parameter. CHK then clamps both values, and W_HH*100+W_MM is published on HHMM. A
 * change on HHMM_FB runs the other way: it splits the value into hours and minutes and drives the
 * HH_FB and MM_FB spinner indices. W_HH and W_MM are the state shared by both directions, and
 * FunctionMain warns at startup when the minute step does not divide 60.
 */
using System;
using Crestron.Logos.SplusLibrary;
using Crestron.Logos.SplusObjects;
using Crestron.SimplSharp;
using Amib.Threading;

namespace UserModule_AMSPINNER2HHMM
{

    public class UserModuleClass_AMSPINNER2HHMM : SplusObject
    {
        static CCriticalSection g_criticalSection = new CCriticalSection();
        
        


        
        /// <summary>
        /// Working hour (0 to 23) and minute (0 to 59). They are written by every input handler and
        /// read to build both HHMM and the feedback indices.
        /// </summary>
        private ushort W_HH = 0;
        private ushort W_MM = 0;
        /// <summary>
        /// Signal indices used to register each input, output and the parameter in the base class
        /// lists during LogosSplusInitialize.
        /// </summary>
        private const uint HH__AnalogSerialInput__ = 0;
        private const uint MM__AnalogSerialInput__ = 1;
        private const uint HHMM_FB__AnalogSerialInput__ = 2;
        private const uint HH_FB__AnalogSerialOutput__ = 0;
        private const uint MM_FB__AnalogSerialOutput__ = 1;
        private const uint HHMM__AnalogSerialOutput__ = 2;
        private const uint MMMINUTES__Parameter__ = 10;
        private AnalogInput HH;
        private AnalogInput MM;
        private AnalogInput HHMM_FB;
        private UShortParameter MMMINUTES;
        private AnalogOutput HH_FB;
        private AnalogOutput MM_FB;
        private AnalogOutput HHMM;
        
        /// <summary>
        /// Empty non-volatile structure. It is still created and attached as NVRAM during
        /// initialization.
        /// </summary>
        [SplusStructAttribute(-1, true, false)]
        public class SplusNVRAM : SplusStructureBase
        {
        
            public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
            

            
            
        }
        
        SplusNVRAM _SplusNVRAM = null;
        
        /// <summary>
        /// Thin wrappers that turn the base event and mutex results from bool into 1 or 0 integers.
        /// </summary>
        public class __CEvent__ : CEvent
        {
            public __CEvent__() {}
            public void Close() { base.Close(); }
        
            public int Reset() { return base.Reset() ? 1 : 0; }
            public int Set() { return base.Set() ? 1 : 0; }
            public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
        }
        public class __CMutex__ : CMutex
        {
            public __CMutex__() {}
            public void Close() { base.Close(); }
        
            public void ReleaseMutex() { base.ReleaseMutex(); }
            public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
        }
        
         /// <summary>
         /// Returns 1 for a null reference and 0 otherwise.
         /// </summary>
         public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
        
    /// <summary>
    /// Caps the working values at their upper limits. Both are unsigned, so no lower bound is
    /// needed. Example: an HHMM_FB of 2575 splits into 25 and 75, which become 23 and 59.
    /// </summary>
    private void CHK (  SplusExecutionContext __context__ ) 
        { 
        
        __context__.SourceCodeLine = 53;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (W_HH > 23 )) ) ) 
            {
            __context__.SourceCodeLine = 53;
            W_HH = (ushort) (23) ; 
            }
        
        __context__.SourceCodeLine = 54;
        if ( Functions.TestForTrue  ( ( Functions.BoolToInt (W_MM > 59 )) ) ) 
            {
            __context__.SourceCodeLine = 54;
            W_MM = (ushort) (59) ; 
            }
        
        
        }
        
    /// <summary>
    /// Turns the 1-based hour index into an hour. HH=15 gives W_HH=14. An index of 0 leaves W_HH as
    /// it was.
    /// </summary>
    object HH_OnChange_0 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            
            __context__.SourceCodeLine = 57;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (HH  .UshortValue > 0 ))  ) ) 
                {
                __context__.SourceCodeLine = 57;
                W_HH = (ushort) (Functions.ToUShortValue( ( HH  .UshortValue - 1 ) )) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        return this;
        
    }
    
/// <summary>
/// Turns the 1-based minute index into minutes by multiplying by the step. With MM=3 and a step of
/// 15, W_MM is 30. MM=0 leaves W_MM unchanged. A product above 59, such as MM=5 with a step of 15
/// giving 60, is later capped to 59 by CHK.
/// </summary>
object MM_OnChange_1 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            
            __context__.SourceCodeLine = 58;
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (MM  .UshortValue > 0 ))  ) ) 
                {
                __context__.SourceCodeLine = 58;
                W_MM = (ushort) (Functions.ToUShortValue( ( ( MM  .UshortValue - 1) * MMMINUTES  .Value ) )) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        return this;
        
    }
    
/// <summary>
/// Shared by HH and MM changes and registered after the handlers that update W_HH and W_MM. It
/// clamps the working values and publishes the combined time, for example 14 and 30 giving 1430.
/// </summary>
object HH_OnChange_2 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            
            __context__.SourceCodeLine = 61;
            CHK (  __context__  ) ; 
            __context__.SourceCodeLine = 62;
            HHMM  .Value = (ushort) (Functions.ToUShortValue( ( ( W_HH * 100 ) + W_MM ) )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        return this;
        
    }
    
/// <summary>
/// Splits a combined time back into spinner indices. For 1430 with a step of 15, W_HH=14 and
/// W_MM=30. HH_FB becomes 15 and MM_FB becomes 30/15+1=3.
/// </summary>
object HHMM_FB_OnChange_3 ( Object __EventInfo__ )
    
        { 
        SignalEventArgs __SignalEventArg__ = (SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            
            __context__.SourceCodeLine = 66;
            W_HH = (ushort) (Functions.ToUShortValue( ( HHMM_FB  .UshortValue / 100 ) )) ; 
            __context__.SourceCodeLine = 67;
            W_MM = (ushort) (Functions.ToUShortValue( Mod( (int)( HHMM_FB  .UshortValue ), 100 ) )) ; 
            __context__.SourceCodeLine = 68;
            CHK (  __context__  ) ; 
            __context__.SourceCodeLine = 69;
            // Both feedback outputs go to zero and logic is processed before the new values are
            // set, so each update arrives downstream as a change from zero.
            HH_FB  .Value = (ushort) (0) ; 
            __context__.SourceCodeLine = 70;
            MM_FB  .Value = (ushort) (0) ; 
            __context__.SourceCodeLine = 71;
            Functions.ProcessLogic ( ) ; 
            __context__.SourceCodeLine = 72;
            HH_FB  .Value = (ushort) (W_HH + 1) ; 
            __context__.SourceCodeLine = 73;
            // Integer division drops any minutes that fall between steps. For example, 1437 with a
            // step of 15 still gives index 3.
            MM_FB  .Value = (ushort) (Functions.ToUShortValue( ( (W_MM / MMMINUTES  .Value) + 1) )) ; 
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( __SignalEventArg__ ); }
        return this;
        
    }
    
/// <summary>
/// Resets the working time to 00:00. It then checks that the MMminutes step divides 60 evenly and,
/// if not, writes a trace and raises a user warning naming the instance. Steps such as 7 or 25
/// trigger the warning.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
    {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        
        __context__.SourceCodeLine = 78;
        W_HH = (ushort) (0) ; 
        __context__.SourceCodeLine = 79;
        W_MM = (ushort) (0) ; 
        __context__.SourceCodeLine = 80;
        if ( Functions.TestForTrue  ( ( Functions.GetMOD( (short)(int)( 60 ), 
            (short)(int)( MMMINUTES  .Value ) ))  ) ) 
            {
            __context__.SourceCodeLine = 82;
            Trace( "{0} AMSpinner2HHMM: Cannot divide 60 by MMminutes parameter {1:d}" , 
                __SPLS_PropertyThisInst__.GetSymbolInstanceName( ) , (short)(int)(MMMINUTES  .Value)) ; 
            __context__.SourceCodeLine = 83;
            GenerateUserWarning( "{0} AMSpinner2HHMM: Cannot divide 60 by MMminutes parameter {1:d}" , 
                __SPLS_PropertyThisInst__.GetSymbolInstanceName( ) , (short)(int)(MMMINUTES  .Value)) ; 
            }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler( __obj__ ); }
    return __obj__;
    }
    
    /// <summary>
    /// Creates every input, output and the parameter at its index and adds each one to the base
    /// class lists. It then attaches the change handlers, attaching them per input in the order the
    /// working-value updates come before the HHMM recompute.
    /// </summary>
    public override void LogosSplusInitialize()
    {
        _SplusNVRAM = new SplusNVRAM( this );
        
        SocketInfo __socketinfo__ = new SocketInfo( 1, this );
        InitialParametersClass.ResolveHostName = __socketinfo__.ResolveHostName;
        
        HH = new Crestron.Logos.SplusObjects.AnalogInput( HH__AnalogSerialInput__, this );
        m_AnalogInputList.Add( HH__AnalogSerialInput__, HH );
        
        MM = new Crestron.Logos.SplusObjects.AnalogInput( MM__AnalogSerialInput__, this );
        m_AnalogInputList.Add( MM__AnalogSerialInput__, MM );
        
        HHMM_FB = new Crestron.Logos.SplusObjects.AnalogInput( HHMM_FB__AnalogSerialInput__, this );
        m_AnalogInputList.Add( HHMM_FB__AnalogSerialInput__, HHMM_FB );
        
        HH_FB = new Crestron.Logos.SplusObjects.AnalogOutput( HH_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( HH_FB__AnalogSerialOutput__, HH_FB );
        
        MM_FB = new Crestron.Logos.SplusObjects.AnalogOutput( MM_FB__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( MM_FB__AnalogSerialOutput__, MM_FB );
        
        HHMM = new Crestron.Logos.SplusObjects.AnalogOutput( HHMM__AnalogSerialOutput__, this );
        m_AnalogOutputList.Add( HHMM__AnalogSerialOutput__, HHMM );
        
        MMMINUTES = new UShortParameter( MMMINUTES__Parameter__, this );
        m_ParameterList.Add( MMMINUTES__Parameter__, MMMINUTES );
        
        
        HH.OnAnalogChange.Add( new InputChangeHandlerWrapper( HH_OnChange_0, false ) );
        MM.OnAnalogChange.Add( new InputChangeHandlerWrapper( MM_OnChange_1, false ) );
        // HH_OnChange_2 is added to both HH and MM, so a change on either spinner republishes
        // HHMM.
        HH.OnAnalogChange.Add( new InputChangeHandlerWrapper( HH_OnChange_2, false ) );
        MM.OnAnalogChange.Add( new InputChangeHandlerWrapper( HH_OnChange_2, false ) );
        HHMM_FB.OnAnalogChange.Add( new InputChangeHandlerWrapper( HHMM_FB_OnChange_3, false ) );
        
        _SplusNVRAM.PopulateCustomAttributeList( true );
        
        NVRAM = _SplusNVRAM;
        
    }
    
    public override void LogosSimplSharpInitialize()
    {
        
        
    }
    
    /// <summary>
    /// Passes the instance name, reference ID and string encoding to the base class. Signals are
    /// built later in LogosSplusInitialize.
    /// </summary>
    public UserModuleClass_AMSPINNER2HHMM ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType ) {}
    
}

}
