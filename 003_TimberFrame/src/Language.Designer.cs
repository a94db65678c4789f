namespace TimberFrame {
    
    
    /// <summary>
    ///   The display texts of the albl_ keys (src/Language.resx).
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Language {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Language() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TimberFrame.Language", typeof(Language).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string albl_300 {
            get {
                return ResourceManager.GetString("albl_300", resourceCulture);
            }
        }

        internal static string albl_400 {
            get {
                return ResourceManager.GetString("albl_400", resourceCulture);
            }
        }

        internal static string albl_600 {
            get {
                return ResourceManager.GetString("albl_600", resourceCulture);
            }
        }

        internal static string albl_Chamfer_Arc {
            get {
                return ResourceManager.GetString("albl_Chamfer_Arc", resourceCulture);
            }
        }

        internal static string albl_Chamfer_ArcPoint {
            get {
                return ResourceManager.GetString("albl_Chamfer_ArcPoint", resourceCulture);
            }
        }

        internal static string albl_Chamfer_Line {
            get {
                return ResourceManager.GetString("albl_Chamfer_Line", resourceCulture);
            }
        }

        internal static string albl_Chamfer_LineAndArc {
            get {
                return ResourceManager.GetString("albl_Chamfer_LineAndArc", resourceCulture);
            }
        }

        internal static string albl_Chamfer_None {
            get {
                return ResourceManager.GetString("albl_Chamfer_None", resourceCulture);
            }
        }

        internal static string albl_Chamfer_Rounding {
            get {
                return ResourceManager.GetString("albl_Chamfer_Rounding", resourceCulture);
            }
        }

        internal static string albl_Chamfer_Square {
            get {
                return ResourceManager.GetString("albl_Chamfer_Square", resourceCulture);
            }
        }

        internal static string albl_Chamfer_SquareParallel {
            get {
                return ResourceManager.GetString("albl_Chamfer_SquareParallel", resourceCulture);
            }
        }

        internal static string albl_CustomHook {
            get {
                return ResourceManager.GetString("albl_CustomHook", resourceCulture);
            }
        }

        internal static string albl_ExactNumber {
            get {
                return ResourceManager.GetString("albl_ExactNumber", resourceCulture);
            }
        }

        internal static string albl_ExactSpacingFlexAtBoth {
            get {
                return ResourceManager.GetString("albl_ExactSpacingFlexAtBoth", resourceCulture);
            }
        }

        internal static string albl_ExactSpacingFlexAtEnd {
            get {
                return ResourceManager.GetString("albl_ExactSpacingFlexAtEnd", resourceCulture);
            }
        }

        internal static string albl_ExactSpacingFlexAtMiddle {
            get {
                return ResourceManager.GetString("albl_ExactSpacingFlexAtMiddle", resourceCulture);
            }
        }

        internal static string albl_ExactSpacingFlexAtStart {
            get {
                return ResourceManager.GetString("albl_ExactSpacingFlexAtStart", resourceCulture);
            }
        }

        internal static string albl_ExactSpacings {
            get {
                return ResourceManager.GetString("albl_ExactSpacings", resourceCulture);
            }
        }

        internal static string albl_ExcludeTypeBoth {
            get {
                return ResourceManager.GetString("albl_ExcludeTypeBoth", resourceCulture);
            }
        }

        internal static string albl_ExcludeTypeFirst {
            get {
                return ResourceManager.GetString("albl_ExcludeTypeFirst", resourceCulture);
            }
        }

        internal static string albl_ExcludeTypeLast {
            get {
                return ResourceManager.GetString("albl_ExcludeTypeLast", resourceCulture);
            }
        }

        internal static string albl_ExcludeTypeNone {
            get {
                return ResourceManager.GetString("albl_ExcludeTypeNone", resourceCulture);
            }
        }

        internal static string albl_Hook135Degrees {
            get {
                return ResourceManager.GetString("albl_Hook135Degrees", resourceCulture);
            }
        }

        internal static string albl_Hook180Degrees {
            get {
                return ResourceManager.GetString("albl_Hook180Degrees", resourceCulture);
            }
        }

        internal static string albl_Hook90Degrees {
            get {
                return ResourceManager.GetString("albl_Hook90Degrees", resourceCulture);
            }
        }

        internal static string albl_NoHook {
            get {
                return ResourceManager.GetString("albl_NoHook", resourceCulture);
            }
        }

        internal static string albl_TargetSpacing {
            get {
                return ResourceManager.GetString("albl_TargetSpacing", resourceCulture);
            }
        }

        internal static string albl_Underfined {
            get {
                return ResourceManager.GetString("albl_Underfined", resourceCulture);
            }
        }

        internal static string albl_aluminium {
            get {
                return ResourceManager.GetString("albl_aluminium", resourceCulture);
            }
        }

        internal static string albl_anchor_by_number {
            get {
                return ResourceManager.GetString("albl_anchor_by_number", resourceCulture);
            }
        }

        internal static string albl_anchor_by_number_with_start_end {
            get {
                return ResourceManager.GetString("albl_anchor_by_number_with_start_end", resourceCulture);
            }
        }

        internal static string albl_anchor_exact_spacing {
            get {
                return ResourceManager.GetString("albl_anchor_exact_spacing", resourceCulture);
            }
        }

        internal static string albl_anchor_exact_spacing_absolute {
            get {
                return ResourceManager.GetString("albl_anchor_exact_spacing_absolute", resourceCulture);
            }
        }

        internal static string albl_anchor_target_spacing {
            get {
                return ResourceManager.GetString("albl_anchor_target_spacing", resourceCulture);
            }
        }

        internal static string albl_back {
            get {
                return ResourceManager.GetString("albl_back", resourceCulture);
            }
        }

        internal static string albl_bearing {
            get {
                return ResourceManager.GetString("albl_bearing", resourceCulture);
            }
        }

        internal static string albl_behind {
            get {
                return ResourceManager.GetString("albl_behind", resourceCulture);
            }
        }

        internal static string albl_below {
            get {
                return ResourceManager.GetString("albl_below", resourceCulture);
            }
        }

        internal static string albl_bottom {
            get {
                return ResourceManager.GetString("albl_bottom", resourceCulture);
            }
        }

        internal static string albl_box_inside {
            get {
                return ResourceManager.GetString("albl_box_inside", resourceCulture);
            }
        }

        internal static string albl_box_none {
            get {
                return ResourceManager.GetString("albl_box_none", resourceCulture);
            }
        }

        internal static string albl_box_tube_inside {
            get {
                return ResourceManager.GetString("albl_box_tube_inside", resourceCulture);
            }
        }

        internal static string albl_box_tube_outside {
            get {
                return ResourceManager.GetString("albl_box_tube_outside", resourceCulture);
            }
        }

        internal static string albl_by_distance {
            get {
                return ResourceManager.GetString("albl_by_distance", resourceCulture);
            }
        }

        internal static string albl_by_distance_with_rest {
            get {
                return ResourceManager.GetString("albl_by_distance_with_rest", resourceCulture);
            }
        }

        internal static string albl_by_distances {
            get {
                return ResourceManager.GetString("albl_by_distances", resourceCulture);
            }
        }

        internal static string albl_by_manual_distances {
            get {
                return ResourceManager.GetString("albl_by_manual_distances", resourceCulture);
            }
        }

        internal static string albl_by_plates {
            get {
                return ResourceManager.GetString("albl_by_plates", resourceCulture);
            }
        }

        internal static string albl_by_stanchions {
            get {
                return ResourceManager.GetString("albl_by_stanchions", resourceCulture);
            }
        }

        internal static string albl_by_start_and_distance {
            get {
                return ResourceManager.GetString("albl_by_start_and_distance", resourceCulture);
            }
        }

        internal static string albl_by_target_distance {
            get {
                return ResourceManager.GetString("albl_by_target_distance", resourceCulture);
            }
        }

        internal static string albl_castinplace {
            get {
                return ResourceManager.GetString("albl_castinplace", resourceCulture);
            }
        }

        internal static string albl_connection_long {
            get {
                return ResourceManager.GetString("albl_connection_long", resourceCulture);
            }
        }

        internal static string albl_connection_short {
            get {
                return ResourceManager.GetString("albl_connection_short", resourceCulture);
            }
        }

        internal static string albl_custom {
            get {
                return ResourceManager.GetString("albl_custom", resourceCulture);
            }
        }

        internal static string albl_cut {
            get {
                return ResourceManager.GetString("albl_cut", resourceCulture);
            }
        }

        internal static string albl_detail_a {
            get {
                return ResourceManager.GetString("albl_detail_a", resourceCulture);
            }
        }

        internal static string albl_detail_b {
            get {
                return ResourceManager.GetString("albl_detail_b", resourceCulture);
            }
        }

        internal static string albl_detail_c {
            get {
                return ResourceManager.GetString("albl_detail_c", resourceCulture);
            }
        }

        internal static string albl_detail_d {
            get {
                return ResourceManager.GetString("albl_detail_d", resourceCulture);
            }
        }

        internal static string albl_detail_e {
            get {
                return ResourceManager.GetString("albl_detail_e", resourceCulture);
            }
        }

        internal static string albl_detail_none {
            get {
                return ResourceManager.GetString("albl_detail_none", resourceCulture);
            }
        }

        internal static string albl_dont_split_plate {
            get {
                return ResourceManager.GetString("albl_dont_split_plate", resourceCulture);
            }
        }

        internal static string albl_disabled {
            get {
                return ResourceManager.GetString("albl_disabled", resourceCulture);
            }
        }

        internal static string albl_door {
            get {
                return ResourceManager.GetString("albl_door", resourceCulture);
            }
        }

        internal static string albl_end {
            get {
                return ResourceManager.GetString("albl_end", resourceCulture);
            }
        }

        internal static string albl_end_line {
            get {
                return ResourceManager.GetString("albl_end_line", resourceCulture);
            }
        }

        internal static string albl_fitting {
            get {
                return ResourceManager.GetString("albl_fitting", resourceCulture);
            }
        }

        internal static string albl_flag {
            get {
                return ResourceManager.GetString("albl_flag", resourceCulture);
            }
        }

        internal static string albl_floor_level {
            get {
                return ResourceManager.GetString("albl_floor_level", resourceCulture);
            }
        }

        internal static string albl_frame_bottom_q {
            get {
                return ResourceManager.GetString("albl_frame_bottom_q", resourceCulture);
            }
        }

        internal static string albl_frame_left_q {
            get {
                return ResourceManager.GetString("albl_frame_left_q", resourceCulture);
            }
        }

        internal static string albl_frame_right_q {
            get {
                return ResourceManager.GetString("albl_frame_right_q", resourceCulture);
            }
        }

        internal static string albl_frame_top_q {
            get {
                return ResourceManager.GetString("albl_frame_top_q", resourceCulture);
            }
        }

        internal static string albl_free {
            get {
                return ResourceManager.GetString("albl_free", resourceCulture);
            }
        }

        internal static string albl_front {
            get {
                return ResourceManager.GetString("albl_front", resourceCulture);
            }
        }

        internal static string albl_ground_floor {
            get {
                return ResourceManager.GetString("albl_ground_floor", resourceCulture);
            }
        }

        internal static string albl_inside {
            get {
                return ResourceManager.GetString("albl_inside", resourceCulture);
            }
        }

        internal static string albl_keep {
            get {
                return ResourceManager.GetString("albl_keep", resourceCulture);
            }
        }

        internal static string albl_left {
            get {
                return ResourceManager.GetString("albl_left", resourceCulture);
            }
        }

        internal static string albl_long {
            get {
                return ResourceManager.GetString("albl_long", resourceCulture);
            }
        }

        internal static string albl_main_part {
            get {
                return ResourceManager.GetString("albl_main_part", resourceCulture);
            }
        }

        internal static string albl_middle {
            get {
                return ResourceManager.GetString("albl_middle", resourceCulture);
            }
        }

        internal static string albl_middle_line {
            get {
                return ResourceManager.GetString("albl_middle_line", resourceCulture);
            }
        }

        internal static string albl_nail_line_none {
            get {
                return ResourceManager.GetString("albl_nail_line_none", resourceCulture);
            }
        }

        internal static string albl_nail_line_single {
            get {
                return ResourceManager.GetString("albl_nail_line_single", resourceCulture);
            }
        }

        internal static string albl_negative_x {
            get {
                return ResourceManager.GetString("albl_negative_x", resourceCulture);
            }
        }

        internal static string albl_negative_y {
            get {
                return ResourceManager.GetString("albl_negative_y", resourceCulture);
            }
        }

        internal static string albl_negative_z {
            get {
                return ResourceManager.GetString("albl_negative_z", resourceCulture);
            }
        }

        internal static string albl_new_with_defaul {
            get {
                return ResourceManager.GetString("albl_new_with_defaul", resourceCulture);
            }
        }

        internal static string albl_new_with_loaded {
            get {
                return ResourceManager.GetString("albl_new_with_loaded", resourceCulture);
            }
        }

        internal static string albl_none {
            get {
                return ResourceManager.GetString("albl_none", resourceCulture);
            }
        }

        internal static string albl_none_bearing {
            get {
                return ResourceManager.GetString("albl_none_bearing", resourceCulture);
            }
        }

        internal static string albl_not_define {
            get {
                return ResourceManager.GetString("albl_not_define", resourceCulture);
            }
        }

        internal static string albl_opening {
            get {
                return ResourceManager.GetString("albl_opening", resourceCulture);
            }
        }

        internal static string albl_opening_bottom_q {
            get {
                return ResourceManager.GetString("albl_opening_bottom_q", resourceCulture);
            }
        }

        internal static string albl_opening_left_q {
            get {
                return ResourceManager.GetString("albl_opening_left_q", resourceCulture);
            }
        }

        internal static string albl_opening_line {
            get {
                return ResourceManager.GetString("albl_opening_line", resourceCulture);
            }
        }

        internal static string albl_opening_middle {
            get {
                return ResourceManager.GetString("albl_opening_middle", resourceCulture);
            }
        }

        internal static string albl_opening_right_q {
            get {
                return ResourceManager.GetString("albl_opening_right_q", resourceCulture);
            }
        }

        internal static string albl_opening_top_q {
            get {
                return ResourceManager.GetString("albl_opening_top_q", resourceCulture);
            }
        }

        internal static string albl_outside {
            get {
                return ResourceManager.GetString("albl_outside", resourceCulture);
            }
        }

        internal static string albl_overwrite_selected {
            get {
                return ResourceManager.GetString("albl_overwrite_selected", resourceCulture);
            }
        }

        internal static string albl_part {
            get {
                return ResourceManager.GetString("albl_part", resourceCulture);
            }
        }

        internal static string albl_part_and_cut {
            get {
                return ResourceManager.GetString("albl_part_and_cut", resourceCulture);
            }
        }

        internal static string albl_plastic {
            get {
                return ResourceManager.GetString("albl_plastic", resourceCulture);
            }
        }

        internal static string albl_plate_object {
            get {
                return ResourceManager.GetString("albl_plate_object", resourceCulture);
            }
        }

        internal static string albl_positive_x {
            get {
                return ResourceManager.GetString("albl_positive_x", resourceCulture);
            }
        }

        internal static string albl_positive_y {
            get {
                return ResourceManager.GetString("albl_positive_y", resourceCulture);
            }
        }

        internal static string albl_positive_z {
            get {
                return ResourceManager.GetString("albl_positive_z", resourceCulture);
            }
        }

        internal static string albl_precast {
            get {
                return ResourceManager.GetString("albl_precast", resourceCulture);
            }
        }

        internal static string albl_predefined {
            get {
                return ResourceManager.GetString("albl_predefined", resourceCulture);
            }
        }

        internal static string albl_profile_free {
            get {
                return ResourceManager.GetString("albl_profile_free", resourceCulture);
            }
        }

        internal static string albl_profile_object_horizontal {
            get {
                return ResourceManager.GetString("albl_profile_object_horizontal", resourceCulture);
            }
        }

        internal static string albl_profile_object_vertical {
            get {
                return ResourceManager.GetString("albl_profile_object_vertical", resourceCulture);
            }
        }

        internal static string albl_remove {
            get {
                return ResourceManager.GetString("albl_remove", resourceCulture);
            }
        }

        internal static string albl_right {
            get {
                return ResourceManager.GetString("albl_right", resourceCulture);
            }
        }

        internal static string albl_shelf_object_horizontal {
            get {
                return ResourceManager.GetString("albl_shelf_object_horizontal", resourceCulture);
            }
        }

        internal static string albl_shelf_object_vertical {
            get {
                return ResourceManager.GetString("albl_shelf_object_vertical", resourceCulture);
            }
        }

        internal static string albl_short {
            get {
                return ResourceManager.GetString("albl_short", resourceCulture);
            }
        }

        internal static string albl_split_by_parts {
            get {
                return ResourceManager.GetString("albl_split_by_parts", resourceCulture);
            }
        }

        internal static string albl_split_plate {
            get {
                return ResourceManager.GetString("albl_split_plate", resourceCulture);
            }
        }

        internal static string albl_stanchion {
            get {
                return ResourceManager.GetString("albl_stanchion", resourceCulture);
            }
        }

        internal static string albl_start {
            get {
                return ResourceManager.GetString("albl_start", resourceCulture);
            }
        }

        internal static string albl_timber {
            get {
                return ResourceManager.GetString("albl_timber", resourceCulture);
            }
        }

        internal static string albl_top {
            get {
                return ResourceManager.GetString("albl_top", resourceCulture);
            }
        }

        internal static string albl_trim_line {
            get {
                return ResourceManager.GetString("albl_trim_line", resourceCulture);
            }
        }

        internal static string albl_tube_double {
            get {
                return ResourceManager.GetString("albl_tube_double", resourceCulture);
            }
        }

        internal static string albl_tube_left {
            get {
                return ResourceManager.GetString("albl_tube_left", resourceCulture);
            }
        }

        internal static string albl_tube_middle {
            get {
                return ResourceManager.GetString("albl_tube_middle", resourceCulture);
            }
        }

        internal static string albl_tube_right {
            get {
                return ResourceManager.GetString("albl_tube_right", resourceCulture);
            }
        }

        internal static string albl_window {
            get {
                return ResourceManager.GetString("albl_window", resourceCulture);
            }
        }

        internal static string albl_zone_minus_one {
            get {
                return ResourceManager.GetString("albl_zone_minus_one", resourceCulture);
            }
        }

        internal static string albl_zone_minus_three {
            get {
                return ResourceManager.GetString("albl_zone_minus_three", resourceCulture);
            }
        }

        internal static string albl_zone_minus_two {
            get {
                return ResourceManager.GetString("albl_zone_minus_two", resourceCulture);
            }
        }

        internal static string albl_zone_none {
            get {
                return ResourceManager.GetString("albl_zone_none", resourceCulture);
            }
        }

        internal static string albl_zone_one {
            get {
                return ResourceManager.GetString("albl_zone_one", resourceCulture);
            }
        }

        internal static string albl_zone_six {
            get {
                return ResourceManager.GetString("albl_zone_six", resourceCulture);
            }
        }

        internal static string albl_zone_three {
            get {
                return ResourceManager.GetString("albl_zone_three", resourceCulture);
            }
        }

        internal static string albl_zone_two {
            get {
                return ResourceManager.GetString("albl_zone_two", resourceCulture);
            }
        }

        internal static string albl_zone_zero {
            get {
                return ResourceManager.GetString("albl_zone_zero", resourceCulture);
            }
        }
    }
}
