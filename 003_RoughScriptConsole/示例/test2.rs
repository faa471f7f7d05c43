# 示例: 读取、调用并设置宿主对象 user 的成员
print(user.Name)
print(user.School.SchoolName)
print(user.School.GetClassName(3))
user.Age = user.Age + 1
print(user.Age)
