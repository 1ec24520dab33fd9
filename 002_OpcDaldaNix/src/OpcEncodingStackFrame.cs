/*
 * Builds an immutable chain of frames from the native EncodingFrame snapshots, recording where an
 * encode or decode step was when something happened. Create turns one native frame plus an
 * optional parent into a new instance. The constructors fill every value the frame lacks from the
 * parent, so a child carries the method, field and position forward, and, when a snapshot exists,
 * also data, type ids, instance, message and exception. ToString renders method, type id, position
 * and encoding as one line.
 */
using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
	public class OpcEncodingStackFrame
	{
		#region Private Fields

		[DebuggerBrowsable( DebuggerBrowsableState.Never )]
		private readonly OpcEncodingStackFrame parent;
		private readonly object data;
		private readonly OpcEncodingType encoding;
		private readonly Exception exception;
		private readonly String fieldName;
		private readonly Type fieldType;
		private readonly object instance;
		private readonly String message;
		private readonly String methodName;
		private readonly Int64 position;
		private readonly OpcNodeId typeId;
		private readonly OpcNodeId typeIdAbsolute;

		#endregion

		#region Constructors

		private OpcEncodingStackFrame(
				OpcEncodingStackFrame parent,
				OpcEncodingType encoding,
				String methodName,
				Int64 position,
				String fieldName,
				Type fieldType
			) {

			this.parent = parent;
			this.encoding = encoding;
			this.methodName = methodName ?? parent?.MethodName;
			// The position never drops below the parent's: with a parent at 40 and a frame
			// reporting 10 the result is 40; without a parent the floor is -1, which ToString
			// treats as no position.
			this.position = Math.Max( position, parent?.Position ?? -1 );
			this.fieldName = fieldName ?? parent?.FieldName;
			if (fieldType == null) {
				this.fieldType = parent?.FieldType;
			} else {
				// Given types are stored in unwrapped form; inherited types came through this same
				// constructor and were unwrapped there.
				this.fieldType = OpcData.ToUnwrappedType( fieldType );
			}
		}

		private OpcEncodingStackFrame(
				OpcEncodingStackFrame parent,
				OpcEncodingType encoding,
				String methodName,
				Int64 position,
				String fieldName,
				Type fieldType,
				object data,
				OpcNodeId typeId,
				OpcNodeId typeIdAbsolute,
				object instance,
				String message,
				Exception exception
			)
			: this( parent, encoding, methodName, position, fieldName, fieldType ) {

			this.data = data ?? parent?.Data;
			this.typeId = typeId ?? parent?.TypeId;
			this.typeIdAbsolute = typeIdAbsolute ?? parent?.TypeIdAbsolute;
			// Reads this.parent, which the chained constructor has already assigned, rather than
			// the parameter.
			this.instance = ( instance == null ) ? this.parent?.Instance : ValueConversions.AsObject<object>( instance );
			this.message = message ?? parent?.Message;
			this.exception = exception ?? parent?.Exception;

			// Tests the stored value, so an inherited native exception is also replaced by an
			// OpcException wrapper on this frame.
			if ( Exception is ServiceResultException nativeException ) {
				this.exception = new OpcException( OpcContext.Empty, nativeException );
			}
		}

		#endregion

		#region Public Properties

		public object Data => this.data;

		public OpcEncodingType Encoding => this.encoding;

		public Exception Exception => this.exception;

		public String FieldName => this.fieldName;

		public Type FieldType => this.fieldType;

		public object Instance => this.instance;

		public String Message => this.message;

		public String MethodName => this.methodName;

		public Int64 Position => this.position;

		public OpcNodeId TypeId => this.typeId;

		public OpcNodeId TypeIdAbsolute => this.typeIdAbsolute;

		#endregion

		#region Internal Static Methods

		internal static OpcEncodingStackFrame Create(
				OpcEncodingType encoding,
				EncodingFrame frame
			) {

			return Create( encoding, frame, null );
		}

		internal static OpcEncodingStackFrame Create(
				OpcEncodingType encoding,
				EncodingFrame frame,
				OpcEncodingStackFrame parentFrame
			) {

			ArgumentGuard.NotDefault( frame, nameof( frame ), false );

			EncodingFrame.Snap encoded = frame.Composition;

			// A missing or empty snapshot yields a frame that inherits only method, position and
			// field details; data, type ids, instance, message and exception stay null even when
			// the parent has them.
			if ( encoded?.IsEmpty ?? true ) {
				return new OpcEncodingStackFrame( parentFrame,
					encoding: encoding,
					methodName: frame.MethodName,
					position: frame.Position,
					fieldName: frame.FieldName,
					fieldType: frame.FieldType );
			}

			// The field type falls back from the frame to the snapshot's type, then to the runtime
			// type of its instance; the message falls back to the exception's message.
			var returnValue = new OpcEncodingStackFrame(
				parentFrame,
				encoding: encoding,
				methodName: frame.MethodName,
				position: frame.Position,
				fieldName: frame.FieldName,
				fieldType: frame.FieldType ?? encoded.Type ?? encoded.Instance?.GetType(),
				data: encoded.Data,
				typeId: (OpcNodeId)encoded.TypeId,
				typeIdAbsolute: (OpcNodeId)encoded.TypeIdAbsolute,
				instance: encoded.Instance,
				message: encoded.Message ?? encoded.Exception?.Message,
				exception: encoded.Exception
			);

			return returnValue;
		}

		#endregion

		#region Overridden Methods

		public override string ToString() {
			string methodName = this.MethodName;

			if ( String.IsNullOrEmpty( methodName ) ) {
				// Without a method name the default object text is returned.
				return base.ToString();
			}

			Int64 initialPosition = this.Position;
			String formatName = Enum.GetName( typeof( OpcEncodingType ), this.Encoding );
			String typeInfo = String.Empty;

			// TypeId wins over TypeIdAbsolute when both are set.
			OpcNodeId valueTypeId = this.TypeId ?? this.TypeIdAbsolute;
			if ( valueTypeId != null ) {
				typeInfo = " (#" + valueTypeId.ToString() + ")";
			}

			// The result is the method name, an optional " (#id)", then " @position" unless the
			// position is -1, then the encoding name in angle brackets.
			if ( initialPosition == -1 ) {
				return methodName + typeInfo + " <" + formatName + ">";
			}
			else {
				return String.Format( "{0}{1} @{2} <{3}>", methodName, typeInfo, initialPosition, formatName );
			}
		}
		#endregion
	}
}
