namespace OpenCvSharp.Extensions { }
