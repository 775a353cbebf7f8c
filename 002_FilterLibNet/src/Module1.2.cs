/*
 * Helpers that let managed code read and write fixed-layout native objects by raw pointer and byte
 * offset. Every pointer field is stored as a 4-byte int, so the offsets 0, 4 and 8 are consecutive
 * pointer slots. The record and pool vectors keep their first element at offset 0, the end of the
 * used elements at 4 and the end of the allocated storage at 8. The move helpers copy these slots
 * and then zero the source, so a later release on the source skips its block. Strings keep up to
 * 15 characters inline and switch to a heap pointer once the capacity at offset 20 reaches 16. A
 * GCHandle stored in a native slot ties a FilterImpl to native memory.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using ATL;
using FilterLibNet;
using msclr.interop.details;
using std;
using std.chrono;
using brarerix.filter;
using brarerix.filter.@base;
using tisgx.D3D11;

internal partial class Module1
{
	/// <summary>
	/// Reads the GCHandle kept in the first 4 bytes of self and points it at t, so native memory
	/// can reach the managed filter. AllocGCHandle must have filled the slot first. After
	/// FreeGCHandle the slot holds 0, and GCHandle rejects a zero IntPtr with
	/// InvalidOperationException.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static jn* SetGCHandleTarget(jn* self, FilterImpl t)
	{
		// The handle is stored as a plain int, so it is widened back into an IntPtr before the
		// cast to GCHandle.
		IntPtr handlePtr = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePtr;
		handle.Target = t;
		return self;
	}

	/// <summary>
	/// Frees the handle stored in the slot, then writes 0 into the slot. A second call, or a
	/// SetGCHandleTarget call after this, converts IntPtr.Zero, which GCHandle refuses.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void FreeGCHandle(jn* self)
	{
		IntPtr handlePtr = new IntPtr(*(int*)self);
		GCHandle handle = (GCHandle)handlePtr;
		handle.Free();
		*(int*)self = 0;
	}

	/// <summary>
	/// Creates a normal (non-pinned) handle whose target starts as null and stores it in the first
	/// 4 bytes of self. Call this before SetGCHandleTarget.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static jn* AllocGCHandle(jn* self)
	{
		// Allocating with a null target gives the slot a valid handle at once, so
		// SetGCHandleTarget can fill in the object later.
		IntPtr handlePtr = (IntPtr)GCHandle.Alloc(null);
		*(int*)self = (int)handlePtr.ToPointer();
		return self;
	}

	internal unsafe static D3D11PixelShader* GetPixelShader(ki* self)
	{
		return *(D3D11PixelShader**)self;
	}

	internal unsafe static ID3D11DeviceContext* GetDeviceContext(kj* self)
	{
		return *(ID3D11DeviceContext**)self;
	}

	internal unsafe static D3D11ShaderParameter* GetShaderParameter(PairNode* self)
	{
		return *(D3D11ShaderParameter**)self;
	}

	/// <summary>
	/// Treats a slot as holding a value when its first int is non-zero.
	/// </summary>
	internal unsafe static bool HasValue(PoolSlot* self)
	{
		return *(int*)self != 0;
	}

	/// <summary>
	/// Hands the block at offset 4 to bkz only when it is non-zero. A slot that was zeroed by
	/// InitValue or left empty by MoveValueFrom therefore releases nothing.
	/// </summary>
	internal unsafe static void ReleaseValue(PoolSlot* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	/// <summary>
	/// Moves both 4-byte fields from _Right into self and zeroes _Right. HasValue then reports
	/// false for the source, and ReleaseValue on it skips bkz, so the block is released once
	/// through self.
	/// </summary>
	internal unsafe static PoolSlot* MoveValueFrom(PoolSlot* self, PoolSlot* _Right)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		return self;
	}

	/// <summary>
	/// Returns the address of the 16-bit element nIndex in the array whose base pointer sits at
	/// offset 0 and whose element count sits at offset 4. For example, with a count of 3, index 2
	/// returns base + 2 elements, and index 3 or -1 takes the error path.
	/// </summary>
	internal unsafe static ushort* GetElementAt(le* self, int nIndex)
	{
		ushort* result;
		// Both bounds are checked, so negative indexes are caught as well as indexes past the
		// count.
		if ((nIndex >= 0) && ((nIndex < *(int*)((byte*)self + 4))))
		{
			result = (ushort*)(*(int*)self) + nIndex;
		}
		else
		{
			// The exception is raised with these fixed arguments. If the call returns, the caller
			// receives null and must not dereference it.
			Module1.RaiseWin32Exception(3221225612u, 1u);
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Frees the block at offset 0 if there is one, then clears the count at 4 and the field at 8.
	/// The buffer is left in the same state as ResetBuffer, so it can be cleared again safely.
	/// </summary>
	internal unsafe static void ClearBuffer(le* self)
	{
		uint block = (uint)(*(int*)self);
		if (block != 0)
		{
			Module1.free((void*)block);
			*(int*)self = 0;
		}
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
	}

	internal unsafe static int GetBufferSize(le* self)
	{
		return *(int*)((byte*)self + 4);
	}

	/// <summary>
	/// Zeroes all three fields without freeing anything. Use it only on fresh memory, or after
	/// ClearBuffer has already released the block.
	/// </summary>
	internal unsafe static le* ResetBuffer(le* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void PushImage(ImageVector* self, image_type* _Val)
	{
		Module1.bvi(self, _Val);
	}

	internal unsafe static void DestroyImages(ImageVector* self)
	{
		Module1.cau(self);
	}

	/// <summary>
	/// Moves the three pointer slots of an image list into self and leaves _Right empty, so
	/// destroying _Right afterwards finds nothing to free.
	/// </summary>
	internal unsafe static ImageVector* MoveImages(ImageVector* self, ImageVector* _Right)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		*(int*)((byte*)_Right + 8) = 0;
		return self;
	}

	internal unsafe static ImageVector* InitImages(ImageVector* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Copies only the first field, the node pointer, into result. No other state carries over into
	/// the converted iterator.
	/// </summary>
	internal unsafe static ix* ConvertIterator(ll* self, ix* result)
	{
		*(int*)result = *(int*)self;
		return result;
	}

	internal unsafe static void ReleaseStorage(lo* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	/// <summary>
	/// Forwards the value to cky at offset 32 of self; the sub-object at that offset is what
	/// receives the buffer.
	/// </summary>
	internal unsafe static void SetBuffer(lq* self, buffer* value)
	{
		Module1.cky((uc*)((byte*)self + 32), value);
	}

	/// <summary>
	/// Indexes 24-byte records from the begin pointer at offset 0. There is no bounds check, so
	/// _Pos must be below GetItemCount.
	/// </summary>
	internal unsafe static RecordSlot* GetItemAt(RecordVector* self, uint _Pos)
	{
		return (RecordSlot*)((byte*)(*(int*)self) + _Pos * 24u);
	}

	/// <summary>
	/// Counts items as the byte distance from begin (offset 0) to last (offset 4), divided by 24.
	/// For example, begin 0x1000 and last 0x1048 give 72 / 24 = 3.
	/// </summary>
	internal unsafe static uint GetItemCount(RecordVector* self)
	{
		return (uint)((*(int*)((byte*)self + 4) - *(int*)self) / 24);
	}

	internal unsafe static void AddItem(RecordVector* self, RecordSlot* _Val)
	{
		Module1.AppendItem(self, _Val);
	}

	/// <summary>
	/// Appends one record. When spare capacity remains, the record is constructed in place; when
	/// the vector is full, the insertion point is passed to cog instead.
	/// </summary>
	internal unsafe static void AppendItem(RecordVector* self, RecordSlot* value)
	{
		uint last = (uint)(*(int*)((byte*)self + 4));
		// The end of the used elements (offset 4) differs from the end of capacity (offset 8) only
		// while at least one free 24-byte slot remains.
		if (*(int*)((byte*)self + 8) != (int)last)
		{
			Module1.dsf(last, value);
			int newLast = *(int*)((byte*)self + 4) + 24;
			*(int*)((byte*)self + 4) = newLast;
		}
		else
		{
			// When last equals the capacity end there is no free slot, so the in-place path would
			// write past the allocation.
			Module1.cog(self, last, value);
		}
	}

	/// <summary>
	/// Constructs the record at last and advances last by 24 without checking capacity. The caller
	/// must already know that a free slot exists, as AppendItem checks before taking this same
	/// path.
	/// </summary>
	internal unsafe static void EmplaceItem(RecordVector* self, RecordSlot* value)
	{
		Module1.dsf(*(int*)((byte*)self + 4), value);
		int newLast = *(int*)((byte*)self + 4) + 24;
		*(int*)((byte*)self + 4) = newLast;
	}

	internal unsafe static void DestroyItems(RecordVector* self)
	{
		Module1.cbj(self);
	}

	internal unsafe static RecordVector* InitItems(RecordVector* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void DestroyRecord(NodeA* self)
	{
		Module1.cbm(self);
	}

	internal unsafe static void DestroyRecordList(NodeB* self)
	{
		Module1.cbp(self);
	}

	internal unsafe static void DestroyEntry(NodeC* self)
	{
		Module1.cbs(self);
	}

	internal unsafe static void DestroyEntryList(NodeD* self)
	{
		Module1.cbv(self);
	}

	/// <summary>
	/// Reads through the sub-object at offset 72, while SetEnabled writes through the one at offset
	/// 32. The getter and setter therefore do not touch the same storage directly.
	/// </summary>
	internal unsafe static bool IsEnabled(lv* self)
	{
		return Module1.ckv((NodeC*)((byte*)self + 72));
	}

	internal unsafe static void SetEnabled(lv* self, bool value)
	{
		Module1.cku((NodeD*)((byte*)self + 32), value);
	}

	/// <summary>
	/// Reads the raw byte at offset 112, bypassing the 72 and 32 sub-objects. Any non-zero byte
	/// counts as true.
	/// </summary>
	internal unsafe static bool GetFlag(lv* self)
	{
		return *(byte*)((byte*)self + 112) != 0;
	}

	internal unsafe static void DestroyFloatParam(NodeE* self)
	{
		Module1.cby(self);
	}

	internal unsafe static void DestroyFloatList(NodeF* self)
	{
		Module1.ccb(self);
	}

	/// <summary>
	/// Follows the same split as the bool parameter: reads go through offset 72, writes through
	/// offset 32, and the raw field sits at offset 112.
	/// </summary>
	internal unsafe static float GetFloatValue(dv* self)
	{
		return Module1.ckt((NodeE*)((byte*)self + 72));
	}

	internal unsafe static void SetFloatValue(dv* self, float value)
	{
		Module1.cks((NodeF*)((byte*)self + 32), value);
	}

	internal unsafe static float GetFloatField(dv* self)
	{
		return *(float*)((byte*)self + 112);
	}

	/// <summary>
	/// For this parameter layout, the maximum lies at offset 124, directly after the minimum at
	/// 120.
	/// </summary>
	internal unsafe static float GetFloatMax(ly* self)
	{
		return *(float*)((byte*)self + 124);
	}

	internal unsafe static float GetFloatMin(ly* self)
	{
		return *(float*)((byte*)self + 120);
	}

	internal unsafe static void DestroyIntParam(NodeG* self)
	{
		Module1.cce(self);
	}

	internal unsafe static void DestroyIntList(NodeH* self)
	{
		Module1.cch(self);
	}

	/// <summary>
	/// Integer counterpart of GetFloatValue: reads via offset 72, writes via offset 32, with the
	/// raw value at 112 and the min/max bounds at 120 and 124.
	/// </summary>
	internal unsafe static int GetIntValue(du* self)
	{
		return Module1.ckr((NodeG*)((byte*)self + 72));
	}

	internal unsafe static void SetIntValue(du* self, int value)
	{
		Module1.ckq((NodeH*)((byte*)self + 32), value);
	}

	internal unsafe static int GetIntField(du* self)
	{
		return *(int*)((byte*)self + 112);
	}

	internal unsafe static int GetIntMax(mb* self)
	{
		return *(int*)((byte*)self + 124);
	}

	internal unsafe static int GetIntMin(mb* self)
	{
		return *(int*)((byte*)self + 120);
	}

	internal unsafe static void ReleaseBuffer(mc* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static device_handle* GetDeviceHandle(md* self)
	{
		return *(device_handle**)self;
	}

	internal unsafe static void ReleaseBytes(hd* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static long GetTicks(mh* self)
	{
		return *(long*)self;
	}

	internal unsafe static void ReleaseBlock(PoolEntry* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	/// <summary>
	/// Returns the pointer held in the slot and zeroes the slot. The caller now owns the block, and
	/// a later FreeBuffer on self passes null.
	/// </summary>
	internal unsafe static sbyte* ReleaseOwnership(mj* self)
	{
		int owned = *(int*)self;
		*(int*)self = 0;
		return (sbyte*)owned;
	}

	internal unsafe static sbyte* GetPointer(mj* self)
	{
		return *(sbyte**)self;
	}

	internal unsafe static void FreeBuffer(mj* self)
	{
		Module1.FreeThreadBuffer(*(void**)self);
	}

	/// <summary>
	/// Stores a freshly allocated block of _size bytes in the slot. Any pointer already in the slot
	/// is overwritten, not freed.
	/// </summary>
	internal unsafe static mj* AllocBuffer(mj* self, uint _size)
	{
		*(void**)self = Module1.AllocateBlock(_size);
		return self;
	}

	/// <summary>
	/// Resizes the string to _Newsize characters. Shrinking, or keeping the same length, only moves
	/// the terminator via SetStringLength. Growing calls cdb with the number of characters to add
	/// and the fill character. For example, length 5 to 8 passes 3.
	/// </summary>
	internal unsafe static void ResizeString(RecordSlot* self, uint _Newsize, sbyte _Ch)
	{
		uint size = (uint)(*(int*)((byte*)self + 16));
		if (_Newsize <= size)
		{
			Module1.SetStringLength(self, _Newsize);
		}
		else
		{
			Module1.cdb(self, _Newsize - size, _Ch);
		}
	}

	/// <summary>
	/// When the capacity at offset 20 is 15 or less, the characters live inline at the start of the
	/// record. From 16 upward, offset 0 holds a pointer to the heap characters instead.
	/// </summary>
	internal unsafe static sbyte* GetStringData(RecordSlot* self)
	{
		sbyte* data = (sbyte*)self;
		if (16u <= (uint)(*(int*)((byte*)self + 20)))
		{
			data = *(sbyte**)self;
		}
		return data;
	}

	/// <summary>
	/// Applies the same inline-versus-heap choice as GetStringData, then adds _Off without checking
	/// it against the length.
	/// </summary>
	internal unsafe static sbyte* GetStringDataAt(RecordSlot* self, uint _Off)
	{
		sbyte* data = (sbyte*)self;
		if (16u <= (uint)(*(int*)((byte*)self + 20)))
		{
			data = *(sbyte**)self;
		}
		return data + _Off;
	}

	internal unsafe static PairNode* InitShaderParameter(PairNode* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static void DestroyNode(NodeLHead* self)
	{
		Module1.DeleteNodeStorage((NodeK*)self);
	}

	internal unsafe static void DestroyPairNode(nj* self)
	{
		Module1.DeleteBlock((HashBucket*)self);
	}

	internal unsafe static nk* InitValue(nk* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static md* InitDeviceHandle(md* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static void NoOpDestroyAllocator(no* self)
	{
	}

	internal unsafe static void NoOpDestroyStorage(NodeIHead* self)
	{
	}

	internal unsafe static void DestroyStringBuffer(NodeIAlias* self)
	{
	}

	internal unsafe static void ReleaseIvBuffer(iv* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static bool IsEqualIterator(iw* self, iw* _Right)
	{
		return *(int*)self == *(int*)_Right;
	}

	/// <summary>
	/// Returns the address 8 bytes past the node that the iterator points at, where the stored
	/// parameter pointer lies.
	/// </summary>
	internal unsafe static filter_parameter_interface** GetIteratorNode(iw* self)
	{
		return (filter_parameter_interface**)(*(int*)self + 8);
	}

	internal unsafe static ix* InitIterator(ix* self, NodeL* _Pnode, NodeJ* _Plist)
	{
		*(NodeL**)self = _Pnode;
		return self;
	}

	internal unsafe static NodeL** GetNodePointer(NodeK* self)
	{
		return (NodeL**)self;
	}

	/// <summary>
	/// Deletes the node referenced from offset 0 as a 12-byte block. DeleteNodeAt and DeleteBlock
	/// delete with the same size.
	/// </summary>
	internal unsafe static void DeleteNodeStorage(NodeK* self)
	{
		Module1.delete(*(void**)self, 12u);
	}

	internal unsafe static float** GetFloatFirstPointer(FloatVector* self)
	{
		return (float**)((byte*)self + 4);
	}

	internal unsafe static float** GetFloatBeginPointer(FloatVector* self)
	{
		return (float**)self;
	}

	internal unsafe static float** GetFloatStartPointer(FloatVector* self)
	{
		return (float**)self;
	}

	internal unsafe static FloatAllocator* AsFloatRange(FloatVector* self)
	{
		return (FloatAllocator*)self;
	}

	internal unsafe static FloatVector* InitFloatVector(FloatVector* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	/// <summary>
	/// Moves all three pointer slots and zeroes _Right. The ek tag argument is not read.
	/// </summary>
	internal unsafe static void MoveFloatVector(IterBase* self, IterBase* _Right, ek tag)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		*(int*)((byte*)_Right + 8) = 0;
	}

	internal unsafe static void ReleaseIyBuffer(iy* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static void ReleaseOcBuffer(oc* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static image_type** GetImageArray(ImageVectorBase* self)
	{
		return (image_type**)((byte*)self + 4);
	}

	internal unsafe static oe* AsImageList(ImageVectorBase* self)
	{
		return (oe*)self;
	}

	internal unsafe static ImageVectorBase* InitImageList(ImageVectorBase* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static og* AsProcessorList(of* self)
	{
		return (og*)self;
	}

	internal unsafe static oi* AsBoolList(oh* self)
	{
		return (oi*)self;
	}

	internal unsafe static ok* AsFloatList(oj* self)
	{
		return (ok*)self;
	}

	internal unsafe static om* AsIntList(ol* self)
	{
		return (om*)self;
	}

	internal unsafe static ListParamNode** GetOpArray(TreeHead* self)
	{
		return (ListParamNode**)((byte*)self + 4);
	}

	internal unsafe static ListAllocator* AsOpList(TreeHead* self)
	{
		return (ListAllocator*)self;
	}

	internal unsafe static TreeHead* InitOpList(TreeHead* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void SkipProxyRange(jb* self, ListParamNode* first, ListParamNode* last)
	{
	}

	/// <summary>
	/// Returns true while the pointer at offset 8 differs from the one at offset 4. The sibling
	/// Has*Items helpers use the same comparison.
	/// </summary>
	internal unsafe static bool HasProxyItems(jb* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	internal unsafe static list_param_proxy* GetListParamProxy(ListParamNode* self)
	{
		return *(list_param_proxy**)self;
	}

	internal unsafe static BoolParamNode** GetParamArray(MapHead* self)
	{
		return (BoolParamNode**)((byte*)self + 4);
	}

	internal unsafe static BoolParamBase* AsParamList(MapHead* self)
	{
		return (BoolParamBase*)self;
	}

	internal unsafe static MapHead* InitParamList(MapHead* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void SkipBoolRange(MapVector* self, BoolParamNode* first, BoolParamNode* last)
	{
	}

	internal unsafe static bool HasBoolItems(MapVector* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	internal unsafe static bool_param_proxy* GetBoolParamProxy(BoolParamNode* self)
	{
		return *(bool_param_proxy**)self;
	}

	internal unsafe static FloatParamNode** GetFloatParamArray(TableHead* self)
	{
		return (FloatParamNode**)((byte*)self + 4);
	}

	internal unsafe static FloatParamBase* AsFloatParamList(TableHead* self)
	{
		return (FloatParamBase*)self;
	}

	internal unsafe static TableHead* InitFloatParamList(TableHead* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void SkipFloatRange(TableVector* self, FloatParamNode* first, FloatParamNode* last)
	{
	}

	internal unsafe static bool HasFloatItems(TableVector* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	internal unsafe static float_param_proxy* GetFloatParamProxy(FloatParamNode* self)
	{
		return *(float_param_proxy**)self;
	}

	internal unsafe static IntParamNode** GetIntParamArray(ListHead* self)
	{
		return (IntParamNode**)((byte*)self + 4);
	}

	internal unsafe static IntParamBase* AsIntParamList(ListHead* self)
	{
		return (IntParamBase*)self;
	}

	internal unsafe static ListHead* InitIntParamList(ListHead* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void SkipIntRange(ListVector* self, IntParamNode* first, IntParamNode* last)
	{
	}

	internal unsafe static bool HasIntItems(ListVector* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	internal unsafe static int_param_proxy* GetIntParamProxy(IntParamNode* self)
	{
		return *(int_param_proxy**)self;
	}

	internal unsafe static D3D11PixelShader** GetShaderArray(qk* self)
	{
		return (D3D11PixelShader**)self;
	}

	internal unsafe static void ReleaseShaderParameter(PairNode* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static PoolBase* CopyAllocator(PoolBase* self, PoolBase* _Al)
	{
		return self;
	}

	internal unsafe static PoolSlot** GetValueArray(PoolHead* self)
	{
		return (PoolSlot**)((byte*)self + 4);
	}

	internal unsafe static PoolSlot** GetValueArrayOffset(PoolHead* self)
	{
		return (PoolSlot**)((byte*)self + 4);
	}

	internal unsafe static PoolSlot** GetValueArrayBase(PoolHead* self)
	{
		return (PoolSlot**)self;
	}

	internal unsafe static PoolSlot** GetValueArrayStart(PoolHead* self)
	{
		return (PoolSlot**)self;
	}

	internal unsafe static PoolBase* AsValueAllocator(PoolHead* self)
	{
		return (PoolBase*)self;
	}

	internal unsafe static PoolBase* AsValueAllocatorCopy(PoolHead* self)
	{
		return (PoolBase*)self;
	}

	/// <summary>
	/// Allocates room for _Newcapacity 8-byte slots and sets begin and last to the start and the
	/// capacity end to start + capacity * 8. The pointers are zeroed first, so any earlier block is
	/// not released here. The result is false for zero, leaving an empty vector.
	/// </summary>
	internal unsafe static bool ReserveVector(PoolVector* self, uint _Newcapacity)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		if (_Newcapacity == 0)
		{
			return false;
		}
		// The limit keeps the byte size within 32 bits: 536870911 * 8 = 4294967288. One more slot
		// would wrap around when the capacity end is computed below.
		if (_Newcapacity > 536870911)
		{
			Module1.cga();
		}
		PoolSlot* storage = Module1.AllocatePool((PoolBase*)self, _Newcapacity);
		*(PoolSlot**)self = storage;
		*(PoolSlot**)((byte*)self + 4) = storage;
		*(int*)((byte*)self + 8) = unchecked((int)(_Newcapacity * 8 + (uint)storage));
		// Example: 4 slots at 0x2000 give begin = last = 0x2000 and capacity end = 0x2020.
		return true;
	}

	/// <summary>
	/// Element count is (last - begin) / 8, done as a shift by 3. For example, 40 bytes apart gives
	/// 5.
	/// </summary>
	internal unsafe static uint GetVectorSize(PoolVector* self)
	{
		return (uint)(*(int*)((byte*)self + 4) - *(int*)self >> 3);
	}

	internal unsafe static void SkipImageRange(ImageVector* self, image_type* first, image_type* last)
	{
	}

	internal unsafe static bool HasImages(ImageVector* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	internal unsafe static void MoveImagesFrom(ImageVector* self, ImageVector* _Right, ek tag)
	{
		*(int*)self = *(int*)_Right;
		*(int*)((byte*)self + 4) = *(int*)((byte*)_Right + 4);
		*(int*)((byte*)self + 8) = *(int*)((byte*)_Right + 8);
		*(int*)_Right = 0;
		*(int*)((byte*)_Right + 4) = 0;
		*(int*)((byte*)_Right + 8) = 0;
	}

	internal unsafe static void DestroyIterator(ll* self)
	{
		Module1.cgj(self);
	}

	internal unsafe static void DeleteBlock(HashBucket* self)
	{
		Module1.delete(*(void**)self, 12u);
	}

	internal unsafe static void DestroyIteratorBlock(lm* self)
	{
		Module1.cgm(self);
	}

	internal unsafe static void ReleaseValueBuffer(nk* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	/// <summary>
	/// Passes the structure together with its own first field to cpo, which does the teardown.
	/// </summary>
	internal unsafe static void DestroyPairArray(HashHead* self)
	{
		Module1.cpo((HashRoot*)self, *(int*)self);
	}

	internal unsafe static RecordBase* CopyGrAllocator(RecordBase* self, RecordBase* _Al)
	{
		return self;
	}

	internal unsafe static RecordSlot** GetGrArray(RecordHead* self)
	{
		return (RecordSlot**)((byte*)self + 4);
	}

	internal unsafe static RecordSlot** GetGrArrayOffset(RecordHead* self)
	{
		return (RecordSlot**)((byte*)self + 4);
	}

	internal unsafe static RecordSlot** GetGrArrayBase(RecordHead* self)
	{
		return (RecordSlot**)self;
	}

	internal unsafe static RecordSlot** GetGrArrayStart(RecordHead* self)
	{
		return (RecordSlot**)self;
	}

	internal unsafe static RecordBase* AsGrAllocator(RecordHead* self)
	{
		return (RecordBase*)self;
	}

	internal unsafe static RecordBase* AsGrAllocatorCopy(RecordHead* self)
	{
		return (RecordBase*)self;
	}

	internal unsafe static RecordHead* InitGrArray(RecordHead* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		return self;
	}

	internal unsafe static void SkipItemRange(RecordVector* self, RecordSlot* first, RecordSlot* last)
	{
	}

	/// <summary>
	/// Same scheme as ReserveVector but with 24-byte records: zero the three pointers, return false
	/// for zero, otherwise allocate, set begin and last to the storage and the capacity end to
	/// storage + capacity * 24.
	/// </summary>
	internal unsafe static bool ReserveItems(RecordVector* self, uint _Newcapacity)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		*(int*)((byte*)self + 8) = 0;
		if (_Newcapacity == 0)
		{
			return false;
		}
		// 178956970 * 24 = 4294967280 still fits in 32 bits, so the end-pointer arithmetic cannot
		// wrap for any capacity that passes this check.
		if (_Newcapacity > 178956970)
		{
			Module1.cgw();
		}
		RecordSlot* storage = Module1.AllocateRecords((RecordBase*)self, _Newcapacity);
		*(RecordSlot**)self = storage;
		*(RecordSlot**)((byte*)self + 4) = storage;
		*(int*)((byte*)self + 8) = unchecked((int)(_Newcapacity * 24 + (uint)storage));
		return true;
	}

	internal unsafe static bool HasPendingItems(RecordVector* self)
	{
		return *(int*)((byte*)self + 8) != *(int*)((byte*)self + 4);
	}

	/// <summary>
	/// Only the int at offset 36 is reset. The other fields of the node are left as they are, and
	/// each Init* for NodeA to NodeH does the same.
	/// </summary>
	internal unsafe static NodeA* InitRecord(NodeA* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeB* InitRecordList(NodeB* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeC* InitEntry(NodeC* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeD* InitEntryList(NodeD* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeE* InitFloatParam(NodeE* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeF* InitFloatList(NodeF* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeG* InitIntParam(NodeG* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static NodeH* InitIntList(NodeH* self)
	{
		*(int*)((byte*)self + 36) = 0;
		return self;
	}

	internal unsafe static void ReleaseDeviceHandle(md* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static void ReleaseBufferHandle(qu* self)
	{
		uint block = (uint)(*(int*)((byte*)self + 4));
		if (block != 0)
		{
			Module1.bkz(block);
		}
	}

	internal unsafe static buffer_handle* GetBufferHandle(qu* self)
	{
		return *(buffer_handle**)self;
	}

	internal unsafe static void NoOpDestroyBxty(NodeIAlias._Bxty* self)
	{
	}

	/// <summary>
	/// Returns true when the capacity at offset 20 is 16 or more. That is exactly the case where
	/// the characters are stored out of line through the pointer at offset 0.
	/// </summary>
	internal unsafe static bool IsSmallString(NodeIAlias* self)
	{
		return 16u <= (uint)(*(int*)((byte*)self + 20));
	}

	internal unsafe static sbyte* GetStringPointer(NodeIAlias* self)
	{
		sbyte* data = (sbyte*)self;
		if (16u <= (uint)(*(int*)((byte*)self + 20)))
		{
			data = *(sbyte**)self;
		}
		return data;
	}

	internal unsafe static sbyte* GetStringPointerCopy(NodeIAlias* self)
	{
		sbyte* data = (sbyte*)self;
		if (16u <= (uint)(*(int*)((byte*)self + 20)))
		{
			data = *(sbyte**)self;
		}
		return data;
	}

	internal unsafe static NodeIBase* CopyStringAllocator(NodeIBase* self, NodeIBase* _Al)
	{
		return self;
	}

	internal unsafe static NodeIAlias* AsStringBuffer(no* self)
	{
		return (NodeIAlias*)self;
	}

	internal unsafe static NodeIAlias* AsStringBufferCopy(no* self)
	{
		return (NodeIAlias*)self;
	}

	internal unsafe static NodeIBase* AsStringAllocator(no* self)
	{
		return (NodeIBase*)self;
	}

	internal unsafe static NodeIBase* AsStringAllocatorCopy(no* self)
	{
		return (NodeIBase*)self;
	}

	internal unsafe static void NoOpDestroyStringBase(no* self)
	{
	}

	/// <summary>
	/// Builds an empty inline string: length 0 at offset 16, capacity 15 at offset 20, and a
	/// terminator in the first byte. Since 15 is below 16, the data accessors return the inline
	/// buffer.
	/// </summary>
	internal unsafe static void InitString(RecordSlot* self)
	{
		*(int*)((byte*)self + 16) = 0;
		*(int*)((byte*)self + 20) = 15;
		*(sbyte*)self = 0;
	}

	/// <summary>
	/// Writes the new length and places a terminator at data[_Newsize]. _Newsize must not exceed
	/// the capacity, which is why ResizeString routes growth elsewhere.
	/// </summary>
	internal unsafe static void SetStringLength(RecordSlot* self, uint _Newsize)
	{
		*(int*)((byte*)self + 16) = (int)_Newsize;
		sbyte* data = (sbyte*)self;
		if (16u <= (uint)(*(int*)((byte*)self + 20)))
		{
			data = *(sbyte**)self;
		}
		*(sbyte*)(data + (int)_Newsize) = 0;
	}

	/// <summary>
	/// The limit is fixed at int.MaxValue, regardless of the string's contents.
	/// </summary>
	internal unsafe static uint GetMaxStringSize(RecordSlot* self)
	{
		return 2147483647u;
	}

	/// <summary>
	/// Returns a pointer to the larger of the two values. On a tie, _Left is returned.
	/// </summary>
	internal unsafe static uint* MaxUint(uint* _Left, uint* _Right)
	{
		if (*_Left >= *_Right)
		{
			return _Left;
		}
		return _Right;
	}

	/// <summary>
	/// Returns the int at offset 16, the same field that SetStringLength writes and ResizeString
	/// compares against.
	/// </summary>
	internal unsafe static uint GetStringCapacity(RecordSlot* self)
	{
		return (uint)(*(int*)((byte*)self + 16));
	}

	/// <summary>
	/// Chooses an allocator by request size: 4096 bytes or more go to cyc, 1 to 4095 go to new, and
	/// 0 returns null without allocating.
	/// </summary>
	internal unsafe static sbyte* AllocateChars(NodeIBase* self, uint _Count)
	{
		void* result;
		if (_Count >= 4096u)
		{
			result = Module1.cyc(_Count);
		}
		else if (_Count != 0u)
		{
			result = Module1.@new(_Count);
		}
		else
		{
			result = null;
		}
		return (sbyte*)result;
	}

	internal unsafe static qu* InitBufferHandle(qu* self)
	{
		*(int*)self = 0;
		*(int*)((byte*)self + 4) = 0;
		return self;
	}

	internal unsafe static iw* InitIteratorFromNode(iw* self, NodeL* _Pnode, NodeJ* _Plist)
	{
		*(NodeL**)self = _Pnode;
		return self;
	}

	internal unsafe static NodeJ* AsNodeListPointer(NodeK* self)
	{
		return (NodeJ*)self;
	}

	/// <summary>
	/// Deletes the given node with the fixed 12-byte size. _Pnode must be a node of that size, or
	/// null.
	/// </summary>
	internal unsafe static void DeleteNodeAt(NodeK* self, NodeL* _Pnode)
	{
		void* node = (void*)_Pnode;
		uint size = 12u;
		Module1.delete(node, size);
	}

	internal unsafe static FloatAllocator* AsObjectList(NodeMHead* self)
	{
		return (FloatAllocator*)self;
	}

	internal unsafe static float** GetFloatEndPointer(FloatVector* self)
	{
		return (float**)((byte*)self + 8);
	}

	internal unsafe static float** GetFloatMidPointer(FloatVector* self)
	{
		return (float**)((byte*)self + 4);
	}

	internal unsafe static NodeM* AsRcView(FloatVector* self)
	{
		return (NodeM*)self;
	}

	internal unsafe static NodeM* AsRcViewCopy(FloatVector* self)
	{
		return (NodeM*)self;
	}

	internal unsafe static void SkipFloatVector(FloatVector* self, FloatVector* _Right)
	{
	}

	internal unsafe static void NoOpFloatVector(FloatVector* self)
	{
	}

	internal unsafe static void SkipFloatItems(IterBase* self, float* _First, float* _Last)
	{
	}

	/// <summary>
	/// Computes (pointer at offset 8 - pointer at offset 0) / 4, done as a shift by 2, giving a
	/// count of 4-byte floats. For example, 32 bytes gives 8.
	/// </summary>
	internal unsafe static uint GetFloatCount(IterBase* self)
	{
		return (uint)(*(int*)((byte*)self + 8) - *(int*)self >> 2);
	}

	internal unsafe static oe* AsOeList(NodeNBase* self)
	{
		return (oe*)self;
	}

	/// <summary>
	/// The pointer slot at offset 8 of the image list, next to the one at 4 returned by
	/// GetImageMidArray and the one at 0 returned by GetImageBaseArray.
	/// </summary>
	internal unsafe static image_type** GetImageEndArray(ImageVectorBase* self)
	{
		return (image_type**)((byte*)self + 8);
	}

	internal unsafe static image_type** GetImageEndArrayCopy(ImageVectorBase* self)
	{
		return (image_type**)((byte*)self + 8);
	}

	internal unsafe static image_type** GetImageMidArray(ImageVectorBase* self)
	{
		return (image_type**)((byte*)self + 4);
	}

	internal unsafe static image_type** GetImageBaseArray(ImageVectorBase* self)
	{
		return (image_type**)self;
	}

	internal unsafe static NodeN* AsReList(ImageVectorBase* self)
	{
		return (NodeN*)self;
	}

	internal unsafe static void SkipImageVector(ImageVectorBase* self, ImageVectorBase* _Right)
	{
	}

	internal unsafe static void NoOpImageVector(ImageVectorBase* self)
	{
	}

	internal unsafe static og* AsOgList(ListParamRef* self)
	{
		return (og*)self;
	}

	internal unsafe static list_param_proxy** GetProcessorArray(of* self)
	{
		return (list_param_proxy**)self;
	}

	internal unsafe static oi* AsOiList(BoolParamRef* self)
	{
		return (oi*)self;
	}

	internal unsafe static bool_param_proxy** GetBoolArray(oh* self)
	{
		return (bool_param_proxy**)self;
	}

	internal unsafe static ok* AsOkList(FloatParamRef* self)
	{
		return (ok*)self;
	}

	internal unsafe static float_param_proxy** GetFloatArray(oj* self)
	{
		return (float_param_proxy**)self;
	}

	internal unsafe static om* AsOmList(IntParamRef* self)
	{
		return (om*)self;
	}

	internal unsafe static int_param_proxy** GetIntArray(ol* self)
	{
		return (int_param_proxy**)self;
	}

	internal unsafe static ListAllocator* AsOpList(NodeOBase* self)
	{
		return (ListAllocator*)self;
	}
}
