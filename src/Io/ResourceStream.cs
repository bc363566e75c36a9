namespace Cytera.Mesa.Io {
  using System;
  using System.IO;
  using System.Reflection;

  /// <summary>
  /// Streams content from assembly resources.
  /// </summary>
  public class ResourceStream : Stream {
    /// <summary>
    /// URL protocol for identifying streams.
    /// </summary>
    public const           string    ProtocolName        = "resource";
    /// <summary>
    /// URL protocol separator.
    /// </summary>
    public const           string    ProtocolSeparator   = ":";
    /// <summary>
    /// Separator of protocol components.
    /// </summary>
    public const           string    ResourceSeparator   = "#";

    private                string    _Url;
    private                string    _AssemblyName;
    private                string    _ResourceName;
    private                Assembly  _Assembly;
    private                Stream    _Stream;

    /// <summary>
    /// Constructs a new instance of the <see cref="ResourceStream"/> class.
    /// </summary>
    /// <param name="url">
    /// The URL of the resource.
    /// </param>
    /// <exception cref="ArgumentException">
    /// Thrown by the <see cref="ParseUrl"/> method when the URL is improperly formed.
    /// </exception>
    /// <exception cref="IOException">
    /// Thrown by the <see cref="LoadAssembly"/> and <see cref="OpenAssemblyStream"/>
    /// methods when the assembly cannot be loaded for some reason.
    /// </exception>
    public ResourceStream(string url) {
      _Url = url;

      // Order matters: parsing sets the names that loading uses, and loading sets the assembly
      // that opening reads from. Any failure throws out of the constructor.
      ParseUrl(url);
      LoadAssembly();
      OpenAssemblyStream();
    }

    /// <summary>
    /// Gets a value indicating whether the stream is readable.
    /// </summary>
    public override bool CanRead {
      get {
        // Every member forwards to the manifest stream, which the constructor has already made
        // non-null.
        return _Stream.CanRead;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the stream is seekable.
    /// </summary>
    public override bool CanSeek {
      get {
        return _Stream.CanSeek;
      }
    }

    /// <summary>
    /// Gets a value indicating whether the stream is writable.
    /// </summary>
    public override bool CanWrite {
      get {
        return _Stream.CanWrite;
      }
    }

    /// <summary>
    /// Gets the length of the stream.
    /// </summary>
    public override long Length {
      get {
        return _Stream.Length;
      }
    }

    /// <summary>
    /// Gets or sets the position in the stream.
    /// </summary>
    public override long Position {
      get {
        return _Stream.Position;
      }
      set {
        _Stream.Position = value;
      }
    }

    /// <summary>
    /// Gets a value indicating the URL from which the stream was opened.
    /// </summary>
    public string Url {
      get {
        return _Url;
      }
    }

    /// <summary>
    /// Gets a value indicating the name of the assembly from which the stream was
    /// opened.
    /// </summary>
    public string AssemblyName {
      get {
        return _AssemblyName;
      }
    }

    /// <summary>
    /// Gets a value indicating the name of the resource opened.
    /// </summary>
    public string ResourceName {
      get {
        return _ResourceName;
      }
    }

    /// <summary>
    /// Gets the <see cref="Assembly"/> opened.
    /// </summary>
    public Assembly Assembly {
      get {
        return _Assembly;
      }
    }

    /// <summary>
    /// Reads a sequence of bytes from the stream and advances the stream's position
    /// by the number of bytes read.
    /// </summary>
    /// <param name="buffer">
    /// An array of bytes.  The method writes at most the number of bytes specified by
    /// <code>count</code> into this buffer.
    /// </param>
    /// <param name="offset">
    /// The offset in <code>buffer</code> at which to begin writing bytes from the
    /// stream.
    /// </param>
    /// <param name="count">
    /// The maximum number of bytes to read.
    /// </param>
    /// <returns>
    /// The total number of bytes written to <code>buffer</code>.
    /// </returns>
    public override int Read(byte[] buffer, int offset, int count) {
      return _Stream.Read(buffer, offset, count);
    }

    /// <summary>
    /// Reads a byte from the stream and advances the position within the stream by
    /// one byte.
    /// </summary>
    /// <returns>
    /// The byte cast to an <code>int</code>, or -1 if the end of the stream has been
    /// reached.
    /// </returns>
    public override int ReadByte() {
      return _Stream.ReadByte();
    }

    /// <summary>
    /// Writes a sequence of bytes to the stream and advances the stream's position
    /// by the number of bytes written.
    /// </summary>
    /// <param name="buffer">
    /// An array of bytes.  This method writes <code>count</code> bytes from
    /// <code>buffer</code> to the stream.
    /// </param>
    /// <param name="offset">
    /// The offset in <code>buffer</code> from which to begin writing.
    /// </param>
    /// <param name="count">
    /// The number of bytes to be written to the current stream.
    /// </param>
    public override void Write(byte[] buffer, int offset, int count) {
      // Writing and SetLength go straight to the manifest stream; whether they work depends on
      // that stream's CanWrite.
      _Stream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Writes a byte to the current position in the stream and advances the stream's
    /// position.
    /// </summary>
    /// <param name="value">
    /// A byte to be written to the stream.
    /// </param>
    public override void WriteByte(byte value) {
      _Stream.WriteByte(value);
    }

    /// <summary>
    /// Clears all buffers for the stream and causes any buffered data to be written to
    /// the device on which the stream is being stored.
    /// </summary>
    public override void Flush() {
      _Stream.Flush();
    }

    /// <summary>
    /// Closes the current stream and releases any resources (such as sockets and
    /// file handles) associated with the current stream.
    /// </summary>
    public override void Close() {
      // Stream.Dispose calls Close, so disposing this object also closes the manifest stream.
      _Stream.Close();
    }

    /// <summary>
    /// Sets the position within the current stream.
    /// </summary>
    /// <param name="offset">
    /// A byte offset.
    /// </param>
    /// <param name="origin">
    /// A value of type <see cref="SeekOrigin"/> indicating the reference
    /// point used to obtain the new position.
    /// </param>
    /// <returns>
    /// The new position within the current stream.
    /// </returns>
    public override long Seek(long offset, SeekOrigin origin) {
      return _Stream.Seek(offset, origin);
    }

    /// <summary>
    /// Sets the length of the current stream.
    /// </summary>
    /// <param name="value">
    /// The desired length of the current stream.
    /// </param>
    public override void SetLength(long value) {
      _Stream.SetLength(value);
    }

    /// <summary>
    /// Parses the URL of the resource.
    /// </summary>
    /// <param name="url">
    /// The URL of the resource.
    /// </param>
    /// <exception cref="ArgumentException">
    /// Thrown when the URL is improperly formed.
    /// </exception>
    private void ParseUrl(string url) {
      // The first ':' ends the protocol. The protocol is matched case-insensitively, so
      // "Resource:" is accepted as well as "resource:".
      int protocolPos = url.IndexOf(ProtocolSeparator);
      if (protocolPos < 0) {
        throw new ArgumentException(String.Format("URL '{0}' does not specify a protocol", url));
      }
      string protocol = url.Substring(0, protocolPos); 
      if (protocol.ToLower() != ProtocolName) {
        throw new ArgumentException(String.Format("URL '{0}' is not a {1} URL", url, ProtocolName));
      }
      int assemblyNameBeginPos = protocolPos + 1;
      // The '#' is searched for after the colon. A '#' directly after the colon, or no '#' at all,
      // is rejected here.
      int resourceSeparatorPos = url.IndexOf(ResourceSeparator, assemblyNameBeginPos);
      if (resourceSeparatorPos <= assemblyNameBeginPos) {
        throw new ArgumentException(String.Format("URL '{0}' does not contain a resource name", url));
      }
      _AssemblyName = url.Substring(assemblyNameBeginPos, resourceSeparatorPos - assemblyNameBeginPos);
      if (_AssemblyName.Length < 1) {
        throw new ArgumentException(String.Format("URL '{0}' does not contain an assembly name", url));
      }
      int resourceNamePos      = resourceSeparatorPos + 1;
      // Everything after the first '#' is the resource name, further '#' characters included.
      // "resource:Lib#A.B.png" gives assembly "Lib" and resource "A.B.png".
      _ResourceName            = url.Substring(resourceNamePos);
      if (_ResourceName.Length < 1) {
        throw new ArgumentException(String.Format("URL '{0}' does not contain a resource name", url));
      }
    }

    /// <summary>
    /// Loads the assembly from which the resource will be read.
    /// </summary>
    /// <exception cref="FileNotFoundException">
    /// If the assembly cannot be found.
    /// </exception>
    /// <exception cref="BadImageFormatException">
    /// If the assembly is loaded but found to be invalid.
    /// </exception>
    private void LoadAssembly() {
      // Takes an assembly display name, so a simple name or a full name both work. Exceptions
      // thrown while loading pass straight out.
      _Assembly = AppDomain.CurrentDomain.Load(_AssemblyName);
    }
    
    /// <summary>
    /// Opens the assembly resource manifest stream.
    /// </summary>
    /// <exception cref="IOException">
    /// If the stream cannot be found.
    /// </exception>
    private void OpenAssemblyStream() {
      // The name must be the full manifest resource name and match case exactly. A missing
      // resource comes back as null and is turned into an IOException.
      _Stream                  = _Assembly.GetManifestResourceStream(_ResourceName);
      if (_Stream == null) {
        string message               = String.Format("Resource '{0}' not found in assembly '{1}'",
                                         _ResourceName, _Assembly.GetName().Name);
        throw new IOException(message);
      }
    }
  }
}
