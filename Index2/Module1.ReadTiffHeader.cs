unsafe partial class Module1 {
    internal static MCA2M* ReadTiffHeader(_iobuf* fd, MCA2M* tiff) {
        fseek(fd, 0, 0);
        // The header is a fixed 1122 bytes from offset 0; a shorter file returns null.
        if (fread(tiff, 1, 1122, fd) != 1122) {
            return null;
        }
        return tiff;
    }
}
