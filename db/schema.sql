-- The tables and sequences the site's SQL reads and writes (MariaDB in Oracle mode standing in
-- for the Oracle server). Loaded into the main database (xfdb) and the backup one (xfbudb); the
-- backup database's monthly tables follow the pattern u_check_info_YYMM, u_xp_YYMM,
-- u_xp_auto_YYMM, u_hzxp_YYMM: create table u_check_info_2612 like u_check_info.
SET sql_mode='ORACLE';

create sequence seq_espace_uid start with 10001;
create sequence seq_espace_ddid;
create sequence edz_order_id;
create sequence seq_torlatec_expid;
create sequence seq_torlatec_sn;
create sequence seq_torlatec_email_queue;
create sequence seq_simplexfxg;
create sequence seq_yyid;
create sequence bzztcEZ;

create table e_user (
  user_id varchar(20) primary key, user_name varchar(50), user_pwd varchar(64), reg_ip varchar(50),
  reg_sign varchar(2), status varchar(2) default '0', email varchar(100), login_sign varchar(2) default '1',
  phone varchar(20), soft_type varchar(10), memo varchar(200), login_ip varchar(50), last_time datetime,
  fee double default 0, mercode varchar(20), xm varchar(50), xb varchar(2), birthday datetime,
  province varchar(50), city varchar(50), address varchar(200));

create table x_kddd (
  order_number varchar(30) primary key, order_type varchar(4), user_id varchar(20), total_money double,
  vip_discount double, actual_money double, pay_type varchar(4), order_status varchar(2), soft_type varchar(10),
  mailfee double, email varchar(100), phone varchar(20), receiver varchar(50), to_area varchar(100),
  to_address varchar(200), ismail varchar(2), postcode varchar(10), remarks varchar(500), pay_number varchar(30),
  express_number varchar(50), express_company varchar(50), order_time datetime default current_timestamp);

create table x_ddxq (
  order_number varchar(30), picture_id varchar(30), quantity int default 0, unit_price double, discount double,
  sertype varchar(4), unit_printfee double, printfee double, addfee double, subtotal double,
  printfreecount double default 0);

create table e_pay_order (
  orderno varchar(30) primary key, amount double, ordertime datetime, yyid varchar(30), user_id varchar(20),
  order_type varchar(2), status varchar(2) default '0', info varchar(200), pay_type varchar(4),
  ordertimeaccept datetime, msg varchar(100), amountaccept double, success varchar(2), pid varchar(30));

create table u_cert_type (dm varchar(10) primary key, mc varchar(50));
insert into u_cert_type values ('11', '居民身份证');
insert into u_cert_type values ('13', '社会保障卡');
insert into u_cert_type values ('21', '护照');
insert into u_cert_type values ('22', '往来港澳通行证');
insert into u_cert_type values ('23', '往来台湾通行证');
insert into u_cert_type values ('41', '机动车驾驶证');
insert into u_cert_type values ('42', '机动车驾驶证（换证）');
insert into u_cert_type values ('51', '居住证');

create table u_check_info (
  picture_id varchar(30), zjlx varchar(10), czdz varchar(100), user_id varchar(20), checked varchar(2),
  check_mode varchar(2), check_result varchar(50), xpbz varchar(2), check_time datetime, upload_time datetime);

create table u_upload_auto (
  picture_id varchar(30), zjlx varchar(10), province varchar(50), city varchar(50), czdz varchar(100),
  softtype varchar(10), serial varchar(20), uniquesign varchar(64), checked varchar(2), check_mode varchar(2),
  check_result varchar(50), check_time datetime, upload_time datetime default current_timestamp);

create table u_xp (picture_id varchar(30) primary key, xp longblob);
create table u_xp_auto (picture_id varchar(30) primary key, xp longblob);
create table u_hzxp (picture_id varchar(30) primary key, xp longblob);
create table u_xp_preview (picture_id varchar(30) primary key, xp longblob);
create table e_xp_storage (picture_id varchar(30) primary key, xp longblob);

create table e_xp_oprecord (
  yyid varchar(30), picture_id varchar(30), app_type varchar(2), status varchar(2), user_id varchar(20),
  app_time datetime default current_timestamp);

create table e_exp_address (
  seq_id varchar(20) primary key, user_id varchar(20), receiver varchar(50), province varchar(50),
  city varchar(50), address varchar(200), postcode varchar(10), phone varchar(20), email varchar(100),
  defad varchar(2));

create table ph_vercode (
  phone varchar(20) primary key, reg_code varchar(10), reg_time datetime, forget_code varchar(10),
  forget_time datetime, mod_code varchar(10), mod_time datetime);

create table torlatec_email_queue (
  seq varchar(20), email varchar(100), type varchar(2), user_id varchar(20), order_number varchar(30),
  status varchar(2), locked varchar(2));

create table torlatec_certificate_photo_gallery (
  user_id varchar(20), picture_id varchar(30), certificate_code varchar(10), softtype varchar(10),
  province varchar(50), city varchar(50), pay_status varchar(2), create_time datetime default current_timestamp);

create table torlatec_original_photo_gallery (
  user_id varchar(20), picture_id varchar(30), create_time datetime default current_timestamp);

create table torlatec_agent_funding_record (
  agent_id varchar(20), user_id varchar(20), funding_type varchar(2), amount double, picture_id varchar(30),
  status varchar(2));

create table tb_pictureid_link (picture_id varchar(30));

create table torlatec_survey (
  seqid varchar(30), user_id varchar(20), answer varchar(500), channel varchar(200), choosereason varchar(200),
  discontent varchar(200), serviceneed varchar(200), problemlist varchar(500), improvelist varchar(500),
  servicetime varchar(50));

create table torlatec_shoppingcar (user_id varchar(20), picture_id varchar(30));

create table feedheadback (
  id int, leave_message varchar(2000), phonenum varchar(20), e_mail varchar(100), type varchar(2));

create table u_jsrinfo (picture_id varchar(30), sfzh varchar(30));
create table u_sfzh (picture_id varchar(30), sfzh varchar(30));
create table u_user (user_id varchar(20), tel_num varchar(30), unit_name varchar(100));
create table u_hbrk (picture_id varchar(30), lxfs varchar(30), zzdz varchar(200));
