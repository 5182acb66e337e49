/*
 * Holds geometry helpers for surface work: a Line stored as an anchor point plus a unit direction,
 * and a Matrix3 of four Point3 rows. In Matrix3 the first three rows form a 3x3 block whose
 * diagonal is read and written as scale, and the fourth row serves as position.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SurfaceOptimization
{
     class Node
     {
          Point3 _p;
          IEnumerable<Point3> _adjacentNodes;
          IEnumerable<Point3> _connections;
     }

     class EdgeLengthRelaxation
     {
          public void RelaxOneStep()
          {
          }
     }

     public class Line
     {
          public Point3 Point;
          public Point3 Direction;

          public Line(Point3 point, Point3 direction)
          {
               Point = point;
               Direction = direction;
          }

          public static Line LineFromPoints(Point3 A, Point3 B)
          {
               // The direction runs from A towards B at unit length; for example A=(0,0,0) and
               // B=(0,3,4) give (0,0.6,0.8).
               return new Line(A, (B - A).Normalize());
          }
     }

     public class Matrix3
     {
          public Point3 row1;
          public Point3 row2;
          public Point3 row3;
          public Point3 row4;

          public Matrix3(Point3 p1, Point3 p2, Point3 p3, Point3 p4)
          {
               this.row1 = p1;
               this.row2 = p2;
               this.row3 = p3;
               this.row4 = p4;
          }

          public Matrix3(Point3 p1, Point3 p2, Point3 p3)
          {
               this.row1 = p1;
               this.row2 = p2;
               this.row3 = p3;
               // Without a fourth row given, position starts as (1,1,1).
               this.row4 = new Point3(1, 1, 1);
          }

          // position getter setter
          public Point3 position
          {
               get { return this.row4; }
               set { this.row4 = value; }
          }

          // scale
          public Point3 scale
          {
               get { return new Point3(this.row1.x, this.row2.y, this.row3.z); }
               // Only the diagonal entries change, so off-diagonal values in the rows are kept.
               set
               {
                    this.row1.x = value.x;
                    this.row2.y = value.y;
                    this.row3.z = value.z;
               }
          }

          public double Determinant3x3()
          {
               // Cofactor expansion along row1 over the 3x3 block only, ignoring row4; a diagonal
               // block (2,3,4) gives 24.
               double det = this.row1.x * (this.row2.y * this.row3.z - this.row2.z * this.row3.y)
                         - this.row1.y * (this.row2.x * this.row3.z - this.row2.z * this.row3.x)
                         + this.row1.z * (this.row2.x * this.row3.y - this.row2.y * this.row3.x);
               return det;
          }
     }
}
