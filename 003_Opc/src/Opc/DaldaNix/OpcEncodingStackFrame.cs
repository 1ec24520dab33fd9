using System;
using System.Diagnostics;
using Opc.Ua;

namespace Opc.DaldaNix
{
	/// <summary>
	///     Represents an element of information relating to a single stack frame within an encoder.
	/// </summary>
	public class OpcEncodingStackFrame
	{
		/// <summary>
		/// Hidden from the debugger. Values missing from this frame are inherited from the parent
		/// when the frame is constructed.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly OpcEncodingStackFrame parent;

		private readonly Object data;
		private readonly OpcEncodingType encoding;
		private readonly Exception exception;
		private readonly String fieldName;
		private readonly Type fieldType;
		private readonly Object instance;
		private readonly String message;
		private readonly String methodName;
		private readonly Int64 position;
		private readonly OpcNodeId typeId;
		private readonly OpcNodeId typeIdAbsolute;

		/// <summary>
		/// Each value falls back to the parent's value when this frame has none, so a chain of
		/// frames carries the last known method, field and type.
		/// </summary>
		private OpcEncodingStackFrame(
			OpcEncodingStackFrame parent,
			OpcEncodingType encoding,
			String methodName,
			Int64 position,
			String fieldName,
			Type fieldType)
		{
			this.parent = parent;
			this.encoding = encoding;
			this.methodName = methodName ?? parent?.MethodName;
			// The position never goes below the parent's position. When neither is known, the
			// frame gets -1, meaning unknown.
			this.position = Math.Max(position, parent?.Position ?? -1L);
			this.fieldName = fieldName ?? parent?.FieldName;

			if (fieldType == null)
			{
				this.fieldType = parent?.FieldType;
			}
			else
			{
				// The field type is stored unwrapped, so FieldType reports the underlying type
				// rather than any wrapper around it.
				this.fieldType = OpcData.ToUnwrappedType(fieldType);
			}
		}

		/// <summary>
		/// This overload also takes the snapshot details. As in the base overload, null arguments
		/// inherit the parent's values.
		/// </summary>
		private OpcEncodingStackFrame(
			OpcEncodingStackFrame parent,
			OpcEncodingType encoding,
			String methodName,
			Int64 position,
			String fieldName,
			Type fieldType,
			Object data,
			OpcNodeId typeId,
			OpcNodeId typeIdAbsolute,
			Object instance,
			String message,
			Exception exception)
			: this(parent, encoding, methodName, position, fieldName, fieldType)
		{
			this.data = data ?? parent?.Data;
			this.typeId = typeId ?? parent?.TypeId;
			this.typeIdAbsolute = typeIdAbsolute ?? parent?.TypeIdAbsolute;

			if (instance == null)
			{
				this.instance = parent?.Instance;
			}
			else
			{
				// A given instance is passed through ConvertTo<Object> before it is stored; only a
				// null instance inherits the parent's.
				this.instance = ConversionExtensions.ConvertTo<Object>(instance);
			}

			this.message = message ?? parent?.Message;
			this.exception = exception ?? parent?.Exception;

			// Make Exception independent from OPC UA
			if (this.Exception is ServiceResultException opcException)
			{
				// This also applies to an exception inherited from the parent, so a stack
				// ServiceResultException is always replaced by an OpcException.
				this.exception = new OpcException(OpcContext.Empty, opcException);
			}
		}

		#region Public Properties

		/// <summary>
		///     Gets the value of the data encoding at the current position in the buffer.
		/// </summary>
		/// <value>
		///     An <code><see cref="Object"/></code> that specifies the data encoding at the
		///     point in the buffer corresponding to the current level in the stack.
		/// </value>
		public Object Data => this.data;

		/// <summary>
		///     Gets a value that indicates the data encoding of the buffer, or buffer segment, described
		///     by this stack frame.
		/// </summary>
		/// <value>
		///     One of the <code><see cref="OpcEncodingType"/></code> values that indicates the data
		///     encoding of this frame.
		/// </value>
		public OpcEncodingType Encoding => this.encoding;

		/// <summary>
		///     Gets an <code><see cref="Exception"/></code> that provides additional information
		///     in case an exception occurred in <code><see cref="OpcEncoder"/></code> or
		///     <code><see cref="OpcDecoder"/></code>.
		/// </summary>
		/// <value>
		///     An <code><see cref="Exception"/></code> that provides additional information
		///     about an exception that may have been the cause of the error. In most cases
		///     this will return an instance of <code><see cref="OpcException"/></code>.
		/// </value>
		public Exception Exception => this.exception;

		/// <summary>
		///     Gets the name of the field being read from or written to by an encoder or decoder.
		/// </summary>
		/// <value>
		///     The name of the field being accessed by the encoder or decoder, if known. If not
		///     known returns <code>null</code>.
		/// </value>
		public String FieldName => this.fieldName;

		/// <summary>
		///     Gets the type of the field being read from or written to by the encoder or decoder.
		/// </summary>
		/// <value>
		///     The type of the field being accessed by the encoder or decoder, if known. If not
		///     known returns <code>null</code>.
		/// </value>
		public Type FieldType => this.fieldType;

		/// <summary>
		///     Gets the object instance that is being read or written by the encoder or decoder.
		/// </summary>
		/// <value>
		///     An instance of type <code><see cref="Object"/></code> that specifies the instance, if
		///     known, being read by the decoder or written by the encoder, at the current frame level in the
		///     stack. If not known returns <code>null</code>.
		/// </value>
		public Object Instance => this.instance;

		/// <summary>
		///     Gets the message containing additional information about the frame.
		/// </summary>
		/// <value>
		///     The message of the frame or, if none is given, the message of the exception
		///     associated with the frame.
		/// </value>
		public String Message => this.message;

		/// <summary>
		///     Gets the name of the method where the encoding or decoding operation occurred.
		/// </summary>
		/// <value>
		///     The name of the method or property where the frame was generated. This is the
		///     actual name of the symbol as defined in the code.
		/// </value>
		public String MethodName => this.methodName;

		/// <summary>
		///     Gets the current position in the buffer during an encode or decode operation as that
		///     position existed on entry to the current frame.
		/// </summary>
		/// <value>
		///     The current position in the buffer, if known. If not known this property
		///     will return <code>-1</code> indicating that the position is unknown.
		/// </value>
		public Int64 Position => this.position;

		/// <summary>
		///     Gets the <code><see cref="OpcNodeId"/></code> that represents the data encoding
		///     type data for the current encode or decode operation.
		/// </summary>
		/// <value>
		///     An <code><see cref="OpcNodeId"/></code> that specifies the type or data
		///     encoding of the data at the point of the stack frame. If not known or does
		///     not apply returns <code>null</code>.
		/// </value>
		/// <seealso cref="OpcDataTypeAttribute"/>
		public OpcNodeId TypeId => this.typeId;

		/// <summary>
		///     Gets the absolute <code><see cref="OpcNodeId"/></code> that represents the
		///     data encoding type data for the current encode or decode operation.
		/// </summary>
		/// <value>
		///     An <code><see cref="OpcNodeId"/></code> that specifies the type or data
		///     encoding of the data at the point of the stack frame.  If not known or does
		///     not apply returns <code>null</code>.
		/// </value>
		/// <seealso cref="OpcDataTypeAttribute"/>
		public OpcNodeId TypeIdAbsolute => this.typeIdAbsolute;
		#endregion Public Properties

		#region Internal Methods

		internal static OpcEncodingStackFrame Create(OpcEncodingType encoding, EncodingFrame frameData)
		{
			return OpcEncodingStackFrame.Create(encoding, frameData, null);
		}

		internal static OpcEncodingStackFrame Create(OpcEncodingType encoding, EncodingFrame frameData, OpcEncodingStackFrame parent)
		{
			Guard.ThrowIfNullDeep(frameData, nameof(frameData), false);

			var snap = frameData.Composition;
			// A missing or empty composition snapshot produces the shorter frame, which keeps
			// data, type IDs, instance, message and exception from the parent.
			if (snap?.IsEmpty ?? true)
			{
				return new OpcEncodingStackFrame(
					parent,
					encoding,
					frameData.MethodName,
					frameData.Position,
					frameData.FieldName,
					frameData.FieldType);
			}

			// The field type falls back to the snapshot's type and then to the runtime type of the
			// instance. The message falls back to the exception's message.
			return new OpcEncodingStackFrame(
				parent,
				encoding,
				frameData.MethodName,
				frameData.Position,
				frameData.FieldName,
				frameData.FieldType ?? snap.Type ?? snap.Instance?.GetType(),
				snap.Data,
				(OpcNodeId)snap.TypeId,
				(OpcNodeId)snap.TypeIdAbsolute,
				snap.Instance,
				snap.Message ?? snap.Exception?.Message,
				snap.Exception);
		}
		#endregion Internal Methods

		#region Overrides

		/// <inheritdoc/>
		public override String ToString()
		{
			var methodName = this.MethodName;
			// Without a method name the default object text is returned, because the formatted
			// output starts with the method name.
			if (String.IsNullOrEmpty(methodName))
			{
				return base.ToString();
			}

			var position = this.Position;
			var typeName = (String)Enum.GetName(typeof(OpcEncodingType), this.Encoding);
			var typeValue = "";

			// TypeId is preferred, and TypeIdAbsolute is used only when TypeId is null.
			var typeId = this.TypeId ?? this.TypeIdAbsolute;
			if (typeId != null)
			{
				typeValue = "<" + typeId.ToString() + ">";
			}

			// -1 marks an unknown position, so the "at position" part is left out of the text.
			if (position == -1)
			{
				return methodName + typeValue + " in " + typeName + " data";
			}
			else
			{
				return String.Format("{0}{1} at position {2} in {3} data", methodName, typeValue, position, typeName);
			}
		}
		#endregion Overrides
	}
}
