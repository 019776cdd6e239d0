namespace NTwain { }
