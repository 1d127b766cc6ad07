public class DCM
{
    public unsafe static void DPCMExpandBitmap(ushort* cData, ushort* bitmap)
    {
        ushort* cBlock = cData;    // pointer into cData buffer block
        ushort* bits;   // temporary pointer into bitmap buffer
        short* deltas;  // temporary pointer into the decoded row
        ushort i, j;
        ushort compressedBlockLength;
        short* uPhi;
        short Phi;

        // get number of words in file
        int blockLength = *cBlock++;
        blockLength |= (*cBlock++) << 16;

        // header size in the upper bits, bit depth in the lower four
        ushort header = *cBlock++;
        ushort headerWords = (ushort)(header >> 4);
        ushort bitDepth = (ushort)(header & 15);

        // get rowlength
        ushort rowLength = *cBlock++;

        // get number of block in file 
        ushort numberBlocks = *cBlock++;

        // start of the block data
        cBlock += headerWords;

        // temp space for one decoded row
        uPhi = (short*)Module1.@new((uint)(rowLength * 2));

        // set bit position
        Module1.fb = 31;

        // Each output row is stored as two half-rows, even columns first and then odd columns, so
        // each half-row holds rowLength/2 samples.
        ushort N = (ushort)(rowLength / 2);

        for (i = 0; i < numberBlocks; i++)
        {
            // uncompress this block
            compressedBlockLength = (ushort)Module1.DecodeDiffRow(cBlock, N, uPhi);
            // DecodeDiffRow returns the number of words it consumed, so advancing by that count
            // reaches the next half-row.
            cBlock += compressedBlockLength;

            // Each half-row restarts its predictor at mid-range (for example 2048 for bitDepth 12)
            // and steps two pixels to stay on its column parity.
            for (j = 0, deltas = uPhi, Phi = (short)(1 << (bitDepth - 1)), bits = bitmap + i * rowLength; j < N; j++)
            {
                // DPCM uses Phi(n-1)-Phi(n)
                *((short*)bits) = (short)(Phi - *deltas);
                deltas++;
                // The pixel just written is the prediction for the next one in the same half-row.
                Phi = (short)*bits;
                bits += 2;
            }

            compressedBlockLength = (ushort)Module1.DecodeDiffRow(cBlock, N, uPhi);
            cBlock += compressedBlockLength;

            // Same as the even pass, offset by one column to fill the odd pixels.
            for (j = 0, deltas = uPhi, Phi = (short)(1 << (bitDepth - 1)), bits = bitmap + i * rowLength + 1; j < N; j++)
            {
                // DPCM uses Phi(n-1)-Phi(n)
                *((short*)bits) = (short)(Phi - *deltas);
                deltas++;
                Phi = (short)*bits;
                bits += 2;
            }
        }
        // uPhi came from Module1.@new, so it is released with Module1.delete.
        Module1.delete(uPhi);
    }


    public unsafe static void GetDCMDataLength(ushort* cData, long* dl)
    {

        ushort* cBlock = cData;    // pointer into cData buffer block
        int blockLength = *cBlock++;
        blockLength |= (*cBlock++) << 16;
        // Converts the 16-bit word count to bytes, for example 0x00010000 words gives 131072
        // bytes.
        blockLength *= sizeof(ushort);
        *dl = blockLength;
    }
}
