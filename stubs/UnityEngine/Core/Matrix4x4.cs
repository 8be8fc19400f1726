// Stand-in for Unity: Matrix4x4 (row-major values; default is the zero matrix).
using System;

namespace UnityEngine
{
    public struct Matrix4x4
    {
        // Never changed after construction, so copies may share it.
        readonly float[] mValues;

        Matrix4x4(float[] values)
        {
            mValues = values;
        }

        /// <summary>
        /// Private in this stub, while Unity's indexer of the same shape is public.
        /// </summary>
        float this[int row, int column] => mValues == null ? 0f : mValues[row * 4 + column];

        public static Matrix4x4 TRS(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Vector3 x = rotation * new Vector3(scale.x, 0f, 0f);
            Vector3 y = rotation * new Vector3(0f, scale.y, 0f);
            Vector3 z = rotation * new Vector3(0f, 0f, scale.z);
            return new Matrix4x4(new[]
            {
                x.x, y.x, z.x, position.x,
                x.y, y.y, z.y, position.y,
                x.z, y.z, z.z, position.z,
                0f, 0f, 0f, 1f,
            });
        }

        /// <summary>
        /// Internal in this stub, while Unity gives this product to all code as operator * on two
        /// matrices.
        /// </summary>
        internal static Matrix4x4 Multiply(Matrix4x4 a, Matrix4x4 b)
        {
            var values = new float[16];
            for (int row = 0; row < 4; row++)
            {
                for (int column = 0; column < 4; column++)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        values[row * 4 + column] += a[row, k] * b[k, column];
                    }
                }
            }
            return new Matrix4x4(values);
        }

        /// <summary>Gauss-Jordan elimination; a singular matrix gives the zero matrix, as in Unity.</summary>
        public Matrix4x4 inverse
        {
            get
            {
                var work = new float[4, 8];
                for (int row = 0; row < 4; row++)
                {
                    for (int column = 0; column < 4; column++)
                    {
                        work[row, column] = this[row, column];
                    }
                    work[row, row + 4] = 1f;
                }
                for (int column = 0; column < 4; column++)
                {
                    int pivot = column;
                    for (int row = column + 1; row < 4; row++)
                    {
                        if (MathF.Abs(work[row, column]) > MathF.Abs(work[pivot, column]))
                        {
                            pivot = row;
                        }
                    }
                    if (MathF.Abs(work[pivot, column]) < 1e-12f)
                    {
                        return new Matrix4x4(new float[16]);
                    }
                    for (int k = 0; k < 8; k++)
                    {
                        (work[column, k], work[pivot, k]) = (work[pivot, k], work[column, k]);
                    }
                    float divisor = work[column, column];
                    for (int k = 0; k < 8; k++)
                    {
                        work[column, k] /= divisor;
                    }
                    for (int row = 0; row < 4; row++)
                    {
                        float factor = work[row, column];
                        if (row != column && factor != 0f)
                        {
                            for (int k = 0; k < 8; k++)
                            {
                                work[row, k] -= factor * work[column, k];
                            }
                        }
                    }
                }
                var values = new float[16];
                for (int i = 0; i < 16; i++)
                {
                    values[i] = work[i / 4, i % 4 + 4];
                }
                return new Matrix4x4(values);
            }
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            Vector4 result = this * new Vector4(point.x, point.y, point.z, 1f);
            return result.w != 0f ? new Vector3(result.x / result.w, result.y / result.w, result.z / result.w) : (Vector3)result;
        }

        public static Vector4 operator *(Matrix4x4 m, Vector4 v)
        {
            return new Vector4(
                m[0, 0] * v.x + m[0, 1] * v.y + m[0, 2] * v.z + m[0, 3] * v.w,
                m[1, 0] * v.x + m[1, 1] * v.y + m[1, 2] * v.z + m[1, 3] * v.w,
                m[2, 0] * v.x + m[2, 1] * v.y + m[2, 2] * v.z + m[2, 3] * v.w,
                m[3, 0] * v.x + m[3, 1] * v.y + m[3, 2] * v.z + m[3, 3] * v.w);
        }
    }
}
