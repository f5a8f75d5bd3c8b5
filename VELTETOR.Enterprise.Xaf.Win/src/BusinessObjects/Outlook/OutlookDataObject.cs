/*
 * Extracts files from a WinForms drag or clipboard data object whose files have no paths and whose
 * contents exist only inside the data object. File names come from the FileGroupDescriptorW
 * (Unicode) or FileGroupDescriptor (ANSI) format. The bytes are copied into unmanaged memory and
 * the descriptor array is walked there. Contents come per index from the FileContents format
 * through the COM interface, so the name at position i and the stream from GetStream(i) describe
 * the same file. GetData joins both into in-memory file objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;
using System.Windows.Forms;

using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.BusinessObjects.Outlook;

public class OutlookDataObject {
    private System.Windows.Forms.IDataObject OriginalData { get; }
    /// <summary>
    /// Same object as OriginalData, cast to the COM interface so GetStream can request a specific
    /// lindex, which the WinForms interface cannot express.
    /// </summary>
    private System.Runtime.InteropServices.ComTypes.IDataObject OriginalDataCOM { get; }

    public OutlookDataObject(System.Windows.Forms.IDataObject data) {
        this.OriginalData = data;
        // The cast throws InvalidCastException if the passed object does not also implement the
        // COM IDataObject.
        this.OriginalDataCOM = (System.Runtime.InteropServices.ComTypes.IDataObject)data;
    }

    /// <summary>
    /// A null stream from an unsupported medium is skipped, so the list can be shorter than the
    /// name array. Without a descriptor format the list is empty.
    /// </summary>
    public List<OutlookFileInMemory> GetData() {
        string[] names = GetFileNames();
        List<OutlookFileInMemory> items = new List<OutlookFileInMemory>();

        for (int i = 0; i < names.Length; i++) {
            MemoryStream ms = GetStream(i);
            if (ms != null) {
                items.Add(new OutlookFileInMemory(names[i], ms));
            }
        }
        return items;
    }

    /// <summary>
    /// The Unicode format is tried first and wins when both exist; with neither present an empty
    /// array is returned.
    /// </summary>
    public string[] GetFileNames() {
        if (this.OriginalData.GetDataPresent("FileGroupDescriptorW")) {
            IntPtr pFGD = IntPtr.Zero;
            try {
                MemoryStream ms = (MemoryStream)this.OriginalData.GetData("FileGroupDescriptorW");
                byte[] data = new byte[ms.Length];
                ms.Read(data, 0, data.Length);
                ms.Close();
                // PtrToStructure reads from unmanaged memory, so the descriptor bytes go into an
                // HGlobal block that the finally frees.
                pFGD = System.Runtime.InteropServices.Marshal.AllocHGlobal(data.Length);
                System.Runtime.InteropServices.Marshal.Copy(data, 0, pFGD, data.Length);

                NativeMethods.FILEGROUPDESCRIPTORW fgd = (NativeMethods.FILEGROUPDESCRIPTORW)System.Runtime.InteropServices.Marshal.PtrToStructure(pFGD, typeof(NativeMethods.FILEGROUPDESCRIPTORW));
                string[] names = new string[fgd.cItems];
                // The descriptor array starts right after the item count field, so the pointer
                // skips SizeOf(cItems) bytes; each step then advances by one descriptor's
                // marshalled size.
                IntPtr pFD = (IntPtr)((long)pFGD + (long)System.Runtime.InteropServices.Marshal.SizeOf(fgd.cItems));
                for (int i = 0; i < (long)fgd.cItems; i++) {
                    NativeMethods.FILEDESCRIPTORW fd = (NativeMethods.FILEDESCRIPTORW)System.Runtime.InteropServices.Marshal.PtrToStructure(pFD, typeof(NativeMethods.FILEDESCRIPTORW));
                    names[i] = fd.cFileName;
                    pFD = (IntPtr)((long)pFD + (long)System.Runtime.InteropServices.Marshal.SizeOf(fd));
                }
                return names;
            }
            finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pFGD);
            }
        }

        if (this.OriginalData.GetDataPresent("FileGroupDescriptor")) {
            IntPtr pFGD = IntPtr.Zero;
            try {
                // Same layout walk as above, with ANSI descriptors and autoConvert set to true.
                MemoryStream ms = (MemoryStream)this.OriginalData.GetData("FileGroupDescriptor", true);
                byte[] data = new byte[ms.Length];
                ms.Read(data, 0, data.Length);
                ms.Close();
                pFGD = Marshal.AllocHGlobal(data.Length);
                Marshal.Copy(data, 0, pFGD, data.Length);
                NativeMethods.FILEGROUPDESCRIPTORA fgd = (NativeMethods.FILEGROUPDESCRIPTORA)Marshal.PtrToStructure(pFGD, typeof(NativeMethods.FILEGROUPDESCRIPTORA));
                string[] names = new string[fgd.cItems];
                IntPtr pFD = (IntPtr)((long)pFGD + (long)Marshal.SizeOf(fgd.cItems));
                for (int i = 0; i < (long)fgd.cItems; i++) {
                    NativeMethods.FILEDESCRIPTORA fd = (NativeMethods.FILEDESCRIPTORA)Marshal.PtrToStructure(pFD, typeof(NativeMethods.FILEDESCRIPTORA));
                    names[i] = fd.cFileName;
                    pFD = (IntPtr)((long)pFD + (long)Marshal.SizeOf(fd));
                }
                return names;
            }
            finally {
                Marshal.FreeHGlobal(pFGD);
            }
        }
        return Array.Empty<string>();
    }

    public MemoryStream GetStream(int index) {
        // lindex selects which file's contents to return and must match the position in the array
        // from GetFileNames.
        string format = "FileContents";
        FORMATETC formatetc = default(FORMATETC);
        formatetc.cfFormat = (short)DataFormats.GetFormat(format).Id;
        formatetc.dwAspect = DVASPECT.DVASPECT_CONTENT;
        formatetc.lindex = index;
        formatetc.ptd = new IntPtr(0);
        // Three media are offered so the source can choose; the switch handles whichever one it
        // returned.
        formatetc.tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM | TYMED.TYMED_ISTORAGE;
        STGMEDIUM medium = default(STGMEDIUM);
        this.OriginalDataCOM.GetData(ref formatetc, out medium);
        switch (medium.tymed) {
            case TYMED.TYMED_ISTREAM: {
                IStream iStream = null;
                try {
                    // The runtime wrapper holds its own reference, so the raw pointer from the
                    // medium is released at once; the wrapper itself is released in finally.
                    iStream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    Marshal.Release(medium.unionmember);
                    STATSTG stat = default(STATSTG);
                    iStream.Stat(out stat, 0);
                    // The whole stream is read into one array sized from Stat; IntPtr.Zero means
                    // the count of bytes read is not reported back.
                    byte[] array = new byte[(int)stat.cbSize];
                    iStream.Read(array, array.Length, IntPtr.Zero);
                    return new MemoryStream(array);
                }
                finally {
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(iStream);
                }
            }
            case TYMED.TYMED_HGLOBAL: {
                // For HGlobal media, reflection reads the WinForms object's non-public innerData
                // field. It then calls a non-public conversion method with the format name and the
                // handle to get a MemoryStream.
                System.Windows.Forms.IDataObject innerData = (System.Windows.Forms.IDataObject)OriginalData.GetType().GetField("innerData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(OriginalDataCOM);
                return (MemoryStream)innerData.GetType().GetMethod("GetDataFromHGLOBLAL", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(innerData, new object[] { DataFormats.GetFormat(formatetc.cfFormat).Name, medium.unionmember });
            }
            case TYMED.TYMED_ISTORAGE: {
                NativeMethods.IStorage storage = null;
                NativeMethods.IStorage storageCopy = null;
                NativeMethods.ILockBytes ilb = null;
                try {
                    storage = (NativeMethods.IStorage)Marshal.GetObjectForIUnknown(medium.unionmember);
                    Marshal.Release(medium.unionmember);
                    // Storage media are not read as bytes directly. The storage is copied into a
                    // new compound file on HGlobal-backed lock bytes, flushed and committed. The
                    // raw bytes of that backing store are returned.
                    ilb = NativeMethods.CreateILockBytesOnHGlobal(IntPtr.Zero, true);
                    storageCopy = NativeMethods.StgCreateDocfileOnILockBytes(ilb, 0x00001012, 0);
                    storage.CopyTo(0, null, IntPtr.Zero, storageCopy);
                    ilb.Flush();
                    storageCopy.Commit(0);
                    STATSTG storageInfo = default(STATSTG);
                    ilb.Stat(out storageInfo, 1);
                    byte[] bytes = new byte[(int)storageInfo.cbSize];
                    ilb.ReadAt(0, bytes, bytes.Length, null);
                    return new MemoryStream(bytes);
                }
                finally {
                    Marshal.ReleaseComObject(storageCopy);
                    Marshal.ReleaseComObject(ilb);
                    Marshal.ReleaseComObject(storage);
                }
            }
            // Any other medium gives null, which GetData skips.
            default:
                return null;
        }        
    }
}
