/*
 * Tracks a selected position in a list of known length and drives up/down enable outputs for
 * navigating it. The length and an external position feedback arrive on analog inputs, and UP and
 * DOWN pushes step the position by one. Every path that changes the position goes through SETPOS,
 * which clamps the value to the length and recomputes both enables from the shared W_LEN and W_POS
 * fields. Only the UP and DOWN handlers write the LISTPOSITION output. A length change or a
 * feedback value updates the enables without echoing the position.
 */
using System;
using Crestron.SimplSharp;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;

namespace UserModule_AMLISTUPDN
{
    /// <summary>
    /// Signal state is kept in instance fields, so each module instance has its own length and
    /// position.
    /// </summary>
    public class UserModuleClass_AMLISTUPDN : Crestron.Logos.SplusObjects.SplusObject
    {
        static CCriticalSection g_criticalSection = new CCriticalSection();
        public UserModuleClass_AMLISTUPDN(string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType) : base(InstanceName, ReferenceID, nEncodingType) {}
        
        
        
        
        
        /// <summary>
        /// Each constant is an index used both to construct a signal and as its key in the base
        /// class's signal lists, so inputs and outputs of the same kind need distinct values.
        /// </summary>
        private const uint UP__DigitalInput__ = 0;
        private const uint DOWN__DigitalInput__ = 1;
        private const uint LISTLEN__AnalogSerialInput__ = 0;
        private const uint LISTPOSITION_FB__AnalogSerialInput__ = 1;
        private const uint UP_EN__DigitalOutput__ = 0;
        private const uint DOWN_EN__DigitalOutput__ = 1;
        private const uint LISTPOSITION__AnalogSerialOutput__ = 0;
        Crestron.Logos.SplusObjects.DigitalInput UP;
        Crestron.Logos.SplusObjects.DigitalInput DOWN;
        Crestron.Logos.SplusObjects.AnalogInput LISTLEN;
        Crestron.Logos.SplusObjects.AnalogInput LISTPOSITION_FB;
        Crestron.Logos.SplusObjects.DigitalOutput UP_EN;
        Crestron.Logos.SplusObjects.DigitalOutput DOWN_EN;
        Crestron.Logos.SplusObjects.AnalogOutput LISTPOSITION;
        /// <summary>
        /// Current list length, set only by LISTLEN changes and by FunctionMain's reset.
        /// </summary>
        ushort W_LEN = 0;
        /// <summary>
        /// Current position; 0 means nothing is selected. SETPOS keeps it at most W_LEN, and
        /// stepping works over the range 1 to W_LEN.
        /// </summary>
        ushort W_POS = 0;
        /// <summary>
        /// Stores a clamped position and refreshes both enable outputs. It does not write
        /// LISTPOSITION, so callers that need the output must set it afterwards.
        /// </summary>
        private void SETPOS (  SplusExecutionContext __context__, ushort VAL )
            { 
            
            __context__.SourceCodeLine = 60;
            // Values above the length are clamped. For example, with W_LEN 5 a value of 9 stores
            // 5, while a value of 3 is stored as is.
            if ( Functions.TestForTrue  ( ( Functions.BoolToInt (VAL <= W_LEN ))  ) ) 
                { 
                __context__.SourceCodeLine = 61;
                W_POS = (ushort) ( VAL ) ; 
                }
            
            else 
                { 
                __context__.SourceCodeLine = 63;
                W_POS = (ushort) ( W_LEN ) ; 
                } 
            
            
            __context__.SourceCodeLine = 64;
            // Up is possible only above the first entry. With W_POS 1 or 0, UP_EN is 0.
            UP_EN  .Value = (ushort) ( Functions.BoolToInt( W_POS > 1 ) ) ; 
            __context__.SourceCodeLine = 65;
            // Down needs a selection (W_POS above 0) that is not the last entry. With W_LEN 5, a
            // W_POS of 3 gives 1, and a W_POS of 5 or 0 gives 0.
            DOWN_EN  .Value = (ushort) ( (Functions.BoolToInt( W_POS > 0 ) & Functions.BoolToInt( W_POS < W_LEN )) ) ; 
            
            
            }
            
        /// <summary>
        /// A new length clears the selection. SETPOS(0) then drives both enables to 0, so stepping
        /// is blocked until a nonzero position arrives through LISTPOSITION_FB.
        /// </summary>
        object LISTLEN_OnChange_0 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                 
                __context__.SourceCodeLine = 68;
                // The length is read before SETPOS runs, so the new length bounds the reset
                // position.
                W_LEN = (ushort) ( LISTLEN  .UshortValue ) ; 
                __context__.SourceCodeLine = 68;
                SETPOS (  __context__, (ushort)( 0 )) ; 
                
                
            }
            catch(System.Exception ErrorInEventHandler)
            {
                ObjectCatchHandler(ErrorInEventHandler);
            }
            finally
            {
                ObjectFinallyHandler( __SignalEventArg__ );
            }
            return this;
            
        }
        /// <summary>
        /// Adopts an externally reported position, clamped to the current length, and refreshes the
        /// enables without writing LISTPOSITION back.
        /// </summary>
        object LISTPOSITION_FB_OnChange_1 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                 
                __context__.SourceCodeLine = 69;
                SETPOS (  __context__, (ushort)( LISTPOSITION_FB  .UshortValue )) ; 
                
                
            }
            catch(System.Exception ErrorInEventHandler)
            {
                ObjectCatchHandler(ErrorInEventHandler);
            }
            finally
            {
                ObjectFinallyHandler( __SignalEventArg__ );
            }
            return this;
            
        }
        /// <summary>
        /// Moves the selection one entry toward the start and publishes it.
        /// </summary>
        object UP_OnPush_2 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                 
                __context__.SourceCodeLine = 72;
                // Nothing happens when already at entry 1, with no selection, or when the list has
                // at most one entry. This also keeps W_POS - 1 from going below 1.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt( Functions.TestForTrue( Functions.BoolToInt(W_POS <= 1 )) || Functions.TestForTrue( Functions.BoolToInt(W_LEN <= 1 ))))  ) ) 
                    { 
                    __context__.SourceCodeLine = 72;
                    // Returning here still runs the finally block, as on the normal path.
                    return this; 
                    }
                
                __context__.SourceCodeLine = 74;
                // With W_POS 2 and W_LEN 5 this stores 1. SETPOS then clears UP_EN because 1 is
                // not above 1, and keeps DOWN_EN set.
                SETPOS (  __context__, (ushort)( (W_POS - 1) )) ; 
                __context__.SourceCodeLine = 75;
                // W_POS is published only after SETPOS, so the output carries the clamped value.
                LISTPOSITION  .Value = (ushort) ( W_POS ) ; 
                
                
            }
            catch(System.Exception ErrorInEventHandler)
            {
                ObjectCatchHandler(ErrorInEventHandler);
            }
            finally
            {
                ObjectFinallyHandler( __SignalEventArg__ );
            }
            return this;
            
        }
        /// <summary>
        /// Moves the selection one entry toward the end and publishes it.
        /// </summary>
        object DOWN_OnPush_3 ( Object __EventInfo__ )
        
            { 
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                
                 
                __context__.SourceCodeLine = 79;
                // Stepping is refused with no selection, at or past the last entry, or for lists
                // of at most one entry. This guarantees W_POS + 1 is at most W_LEN, so SETPOS
                // never has to clamp here.
                if ( Functions.TestForTrue  ( ( Functions.BoolToInt( Functions.TestForTrue( Functions.BoolToInt( Functions.TestForTrue( Functions.BoolToInt(W_POS == 0 )) || Functions.TestForTrue( Functions.BoolToInt(W_POS >= W_LEN )))) || Functions.TestForTrue( Functions.BoolToInt(W_LEN <= 1 ))))  ) ) 
                    { 
                    __context__.SourceCodeLine = 79;
                    return this; 
                    }
                
                __context__.SourceCodeLine = 81;
                // With W_POS 4 and W_LEN 5 this stores 5. SETPOS then clears DOWN_EN because 5 is
                // not below 5, and keeps UP_EN set.
                SETPOS (  __context__, (ushort)( (W_POS + 1) )) ; 
                __context__.SourceCodeLine = 82;
                LISTPOSITION  .Value = (ushort) ( W_POS ) ; 
                
                
            }
            catch(System.Exception ErrorInEventHandler)
            {
                ObjectCatchHandler(ErrorInEventHandler);
            }
            finally
            {
                ObjectFinallyHandler( __SignalEventArg__ );
            }
            return this;
            
        }
        
        
        /// <summary>
        /// Start-up reset: both length and position start at 0, so no stepping is possible until
        /// LISTLEN and a position are supplied. The enables are not written here.
        /// </summary>
        public override Object FunctionMain (  object __obj__ ) 
            { 
            try
            {
                SplusExecutionContext __context__ = SplusFunctionMainStartCode();
                
                
                __context__.SourceCodeLine = 87;
                W_LEN = (ushort) ( 0 ) ; 
                __context__.SourceCodeLine = 88;
                W_POS = (ushort) ( 0 ) ; 
                
                
                return __obj__;
                
            }
            catch(System.Exception ErrorInEventHandler)
            {
                ObjectCatchHandler(ErrorInEventHandler);
            }
            finally
            {
                ObjectFinallyHandler();
            }
            return __obj__;
            
        }
        
/// <summary>
/// Holds the module's nonvolatile structure, which declares no members. It is created in
/// LogosSplusInitialize and assigned to NVRAM.
/// </summary>
private UserModuleClass_AMLISTUPDN.SplusNVRAM _SplusNVRAM = null;

[SplusStructAttribute(-1, true, false)]
public class SplusNVRAM : Crestron.Logos.SplusObjects.SplusStructureBase
{

    public SplusNVRAM( Crestron.Logos.SplusObjects.SplusObject __caller__ ) : base( __caller__ ) {}
}

/// <summary>
/// Wraps CEvent so that Reset, Set and Wait return 1 or 0 instead of a bool.
/// </summary>
public class __CEvent__ : CEvent
{
    public __CEvent__() : base() {}
    public void Close() { base.Close(); }
    public int Reset() { return base.Reset() ? 1 : 0; }
    public int Set() { return base.Set() ? 1 : 0; }
    public int Wait( int timeOutInMs ) { return base.Wait( timeOutInMs ) ? 1 : 0; }
}
/// <summary>
/// Wraps CMutex so that WaitForMutex returns 1 or 0 instead of a bool.
/// </summary>
public class __CMutex__ : CMutex
{
    public __CMutex__() : base() {}
    public void Close() { base.Close(); }
    public void ReleaseMutex() { base.ReleaseMutex(); }
    public int WaitForMutex() { return base.WaitForMutex() ? 1 : 0; }
}
     /// <summary>
     /// Returns 1 for a null reference and 0 otherwise.
     /// </summary>
     public int IsNull( object obj ){ return (obj == null) ? 1 : 0; }
    
        
        
        /// <summary>
        /// Each signal is created with its index constant and added to the matching list under that
        /// same index, then handlers are attached.
        /// </summary>
        public override void LogosSplusInitialize()
        {
            _SplusNVRAM = new UserModuleClass_AMLISTUPDN.SplusNVRAM( this );
            
            UP = new Crestron.Logos.SplusObjects.DigitalInput( UP__DigitalInput__, this );
            m_DigitalInputList.Add( UP__DigitalInput__, UP );
            
            DOWN = new Crestron.Logos.SplusObjects.DigitalInput( DOWN__DigitalInput__, this );
            m_DigitalInputList.Add( DOWN__DigitalInput__, DOWN );
            
            UP_EN = new Crestron.Logos.SplusObjects.DigitalOutput( UP_EN__DigitalOutput__, this );
            m_DigitalOutputList.Add( UP_EN__DigitalOutput__, UP_EN );
            
            DOWN_EN = new Crestron.Logos.SplusObjects.DigitalOutput( DOWN_EN__DigitalOutput__, this );
            m_DigitalOutputList.Add( DOWN_EN__DigitalOutput__, DOWN_EN );
            
            LISTLEN = new Crestron.Logos.SplusObjects.AnalogInput( LISTLEN__AnalogSerialInput__, this );
            m_AnalogInputList.Add( LISTLEN__AnalogSerialInput__, LISTLEN );
            
            LISTPOSITION_FB = new Crestron.Logos.SplusObjects.AnalogInput( LISTPOSITION_FB__AnalogSerialInput__, this );
            m_AnalogInputList.Add( LISTPOSITION_FB__AnalogSerialInput__, LISTPOSITION_FB );
            
            LISTPOSITION = new Crestron.Logos.SplusObjects.AnalogOutput( LISTPOSITION__AnalogSerialOutput__, this );
            m_AnalogOutputList.Add( LISTPOSITION__AnalogSerialOutput__, LISTPOSITION );
            
            // Analog inputs react to any value change, while UP and DOWN react only to the push
            // edge, so holding a button steps one entry per push.
            LISTLEN.OnAnalogChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( LISTLEN_OnChange_0, false ) );
            LISTPOSITION_FB.OnAnalogChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( LISTPOSITION_FB_OnChange_1, false ) );
            UP.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( UP_OnPush_2, false ) );
            DOWN.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( DOWN_OnPush_3, false ) );
            _SplusNVRAM.PopulateCustomAttributeList( true );
            
            // The populated structure is handed to the base class through NVRAM.
            NVRAM = _SplusNVRAM;
        }
        
        public override void LogosSimplSharpInitialize()
        {
            
            
        }
        
        
    }
    
}
